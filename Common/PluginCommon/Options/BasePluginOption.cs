using System.Collections.Concurrent;

namespace PluginCommon.Options;

/// <summary>
/// What the program hands a plugin for one job: the files, where to write, cancellation, and the
/// callbacks through which the plugin reports back. Shared with the downloadable plugin
/// assemblies.
/// </summary>
public class BasePluginOption
{
    public string[] SourcePaths { get; set; }

    /// <summary>Folder the results are written to.</summary>
    public string Output { get; set; }

    /// <summary>Folder the plugin was extracted to, for the files it ships with.</summary>
    public string Workspace { get; set; }

    public CancellationTokenSource TokenSource { get; set; } = new();

    /// <summary>Percent done and the item being worked on.</summary>
    public Action<int, string> Progress { get; set; }

    public Action<string> Error { get; set; }

    public Action<Exception> Exception { get; set; }

    /// <summary>Raised once when the job ends: true on success.</summary>
    public Action<bool> OperationCompleted { get; set; }

    /// <summary>Raised per file: success, source path, and the result path (or the reason).</summary>
    public Action<bool, string, string> ItemCompleted { get; set; }

    /// <summary>Analytics event from the plugin.</summary>
    public Action<object> SendBurialPoint { get; set; }

    /// <summary>Result files written so far; plugins may add to it from several threads.</summary>
    public ConcurrentBag<string> SuccessFiles { get; } = new();
}
