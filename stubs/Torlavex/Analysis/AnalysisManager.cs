// Stand-in for the maker's SDK analytics (Torlavex.Analysis): instead of sending events to the
// analytics server, each event is appended as one JSON line to a local log file, and the last ones are
// kept in memory.
using Newtonsoft.Json;
using Torlavex.Analysis.Models;
using Torlavex.Models.App;

namespace Torlavex.Analysis;

public class AnalysisManager
{
    private const int KeptEvents = 100;
    private readonly Queue<CustomEventData> _recentEvents = new();

    public static AnalysisManager Instance { get; } = new();

    /// <summary>Setting: the event log; by default %LocalAppData%/Torlavex/analysis.log.</summary>
    public static string LogFile { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torlavex", "analysis.log");

    /// <summary>The last events sent, oldest first.</summary>
    public CustomEventData[] RecentEvents
    {
        get
        {
            lock (_recentEvents)
                return _recentEvents.ToArray();
        }
    }

    internal AnalysisAppOptions AppOptions { get; set; }

    /// <summary>A null event is not sent. A log that can't be written loses the line, as a failed upload would.</summary>
    public void SendEvent(CustomEventData data)
    {
        if (data == null)
            return;
        var line = JsonConvert.SerializeObject(new
        {
            Time = DateTimeOffset.Now,
            AppOptions?.Package,
            AppOptions?.AppVersion,
            Platform = AppOptions?.Platform.ToString(),
            data.EventName,
            data.Params
        });
        lock (_recentEvents)
        {
            _recentEvents.Enqueue(data);
            if (_recentEvents.Count > KeptEvents)
                _recentEvents.Dequeue();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, line + Environment.NewLine);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
            }
        }
    }

    public void SendExceptionEvent(Exception exception) => SendEvent(new CustomEventData
    {
        EventName = "Exception",
        Params = new CustomEventParams { { "type", exception.GetType().FullName }, { "message", exception.Message } }
    });
}

/// <summary>Where the maker's analytics server is; the stand-in logs locally and needs none.</summary>
public class AnalysisApiConfig
{
}

public class AnalysisAppOptions
{
    public string AppVersion { get; set; }

    public long FirstInstall { get; set; }

    public long FirstLaunch { get; set; }

    public long LastUpdate { get; set; }

    public string Package { get; set; }

    public PublishPlatform Platform { get; set; }
}

public static class AnalysisManagerLocalEx
{
    /// <summary>Every logged event then carries the app's package, version and platform.</summary>
    public static void InitByLocalPC(AnalysisManager manager, AnalysisApiConfig apiConfig, AnalysisAppOptions options) =>
        manager.AppOptions = options;
}
