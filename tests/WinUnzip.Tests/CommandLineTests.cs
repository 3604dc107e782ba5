/*
 * Checks how a command line becomes a job. One form is JSON passed by another program as a single
 * quoted argument; the other forms are a command name or bare paths. The JSON form goes through
 * Bootstrapper.ReadCommandLine into ApplicationInfo.Instance, and the stored Args and CommandData
 * are then fed to AppContextMenuUtil.GetJob. Arguments naming no job must make
 * ProcessContextMenuTask show the main window.
 */
using System.Diagnostics;
using Common.Models;
using Newtonsoft.Json;
using ViewModule;
using ViewModule.Enums;
using ViewModule.Utils;
using WinUnzip;

public class CommandLineTests
{
    /// <summary>
    /// A holds a space and non-ASCII characters, so quoting and JSON escaping must keep both
    /// intact.
    /// </summary>
    private const string A = @"C:\Users\a b\测试 1.zip", B = @"D:\x\b.7z";

    [Fact]
    public void TheJson006Writes_ComesBackAsTheSameCommandData()
    {
        var sent = new ContextMenuCommandData { Command = "file_monitorOpen", Arguments = [A, B] };
        // Quoted as ZipAnomalyDetection's MainWindowVm.OpenFile quotes it for WinUnzip.exe.
        var commandLine = "\"" + JsonConvert.SerializeObject(sent).Replace("\"", "\\\"") + "\"";

        // The string is split as Windows would hand it to Main.
        Bootstrapper.ReadCommandLine(SplitLikeWindows(commandLine));

        var read = ApplicationInfo.Instance.CommandData;
        Assert.Equal(sent.Command, read.Command);
        Assert.Equal(sent.Arguments, read.Arguments);
        // The theory runs on what ReadCommandLine stored, so that data must give a file preview of
        // both paths.
        ACommandOrAPath_IsTheJob(ApplicationInfo.Instance.Args, read, OperationMode.FilePreview, sent.Arguments);
    }

    /// <summary>
    /// On Linux .NET splits ProcessStartInfo.Arguments by Windows' rules; printf hands the arguments back.
    /// </summary>
    private static string[] SplitLikeWindows(string commandLine)
    {
        // The space ends the format argument %s\0, so printf writes every following argument with
        // a NUL after it; splitting on NUL and dropping the trailing empty entry returns the
        // arguments as .NET split them.
        using var printf = Process.Start(new ProcessStartInfo("printf", @"%s\0 " + commandLine) { RedirectStandardOutput = true })!;
        var output = printf.StandardOutput.ReadToEnd();
        printf.WaitForExit();
        return output.Split('\0', StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// A leading command name picks the mode and is dropped from the files; without one, every
    /// argument, a number included, is a file.
    /// </summary>
    public static TheoryData<string[], ContextMenuCommandData, OperationMode, string[]> Jobs => new()
    {
        { ["DeCompressHere", A, B], null, OperationMode.DeCompressHere, [A, B] },
        { ["file_monitorOpen", A], null, OperationMode.FilePreview, [A] },
        // Bare paths, a number among them, are archives to preview.
        { [A, "3"], null, OperationMode.FilePreview, [A, "3"] },
        { ["3", A], null, OperationMode.FilePreview, ["3", A] },
        // The JSON form wins over the other arguments.
        { ["PdfCompress", A], new() { Command = "VideoCompress", Arguments = [B] }, OperationMode.VideoCompress, [B] },
    };

    [Theory]
    [MemberData(nameof(Jobs))]
    public void ACommandOrAPath_IsTheJob(string[] args, ContextMenuCommandData data, OperationMode mode, string[] files)
    {
        var job = AppContextMenuUtil.GetJob(args, data);
        Assert.Equal(mode, job.Mode);
        Assert.Equal(files, job.Files);
    }

    /// <summary>
    /// In the fourth row the unknown JSON command wins, even over a path that alone would be
    /// previewed.
    /// </summary>
    public static TheoryData<string[], ContextMenuCommandData> NoJobs => new()
    {
        { null, null },
        { [], null },
        { ["Compress"], null },
        { [A], new() { Command = "Unknown", Arguments = [A] } },
        { null, new() { Command = "DeCompressHere", Arguments = [] } },
    };

    [Theory]
    [MemberData(nameof(NoJobs))]
    public void NoJob_ShowsTheMainWindow(string[] args, ContextMenuCommandData data)
    {
        // ApplicationInfo.Instance is shared by all the tests, so Visible is reset first or an
        // earlier test's value could pass the assert.
        ApplicationInfo.Instance.Visible = false;
        AppContextMenuUtil.ProcessContextMenuTask(args, data);
        Assert.True(ApplicationInfo.Instance.Visible);
    }
}
