/*
 * Tests compress and undo of installed programs in SoftCompressViewModel without the Windows tool.
 * The static constructor puts a shell script named compact.exe first on PATH, and it appends each
 * call's arguments to one log shared by all tests. Compress must mark ticked programs as
 * compressed, untick them and record them in both the view model's history and the LiteDB history;
 * Undo must remove that record again.
 */
using Torlavex.AppBase;
using ViewModule.Help;
using ViewModule.Models;
using ViewModule.ViewModels;

public class SoftCompressTests
{
    /// <summary>
    /// compact.exe is Windows': a script of that name, first on PATH, stands for it here and logs
    /// its arguments. The history database lives under the SDK's package name.
    /// </summary>
    private static readonly string CompactLog = Path.Combine(TestSetup.NewDir("compact"), "log.txt");

    static SoftCompressTests()
    {
        var bin = Path.GetDirectoryName(CompactLog)!;
        var compact = Path.Combine(bin, "compact.exe");
        // Each call appends its arguments, joined by spaces, as one line.
        File.WriteAllText(compact, $"#!/bin/sh\necho \"$@\" >> '{CompactLog}'\n");
        // The execute bit lets the script be started by name like a program.
        File.SetUnixFileMode(compact, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        // The ??= operator keeps any package name already set and only supplies one when none is.
        AppManager.Current.AppInfo.Package ??= "ViewModule.Tests";
    }

    [Fact]
    public async Task Compress_RecordsTheProgramInTheHistory_AndUndoDropsTheRecord()
    {
        var folder = TestSetup.NewDir("program");
        var software = new SoftwareInfo { DisplayName = "Tool", InstallPath = folder, IsSelect = true };
        var vm = new SoftCompressViewModel();
        vm.Softwares.Add(software);

        await vm.CompressCommand.ExecuteAsync(null);

        Assert.True(software.IsCompressed);
        Assert.False(software.IsSelect);
        var record = Assert.Single(vm.Histories, p => p.AppPath == folder);
        Assert.Equal("Tool", record.AppName);
        Assert.Contains(LiteDBHelper.GetAllHistory(), p => p.AppPath == folder);

        await vm.UndoCommand.ExecuteAsync(record);

        Assert.False(software.IsCompressed);
        Assert.DoesNotContain(record, vm.Histories);
        Assert.DoesNotContain(LiteDBHelper.GetAllHistory(), p => p.AppPath == folder);
        // Only lines ending in this test's folder are kept, because other tests log to the same
        // file; compact's /c compresses and /u uncompresses.
        var calls = File.ReadAllLines(CompactLog).Where(p => p.EndsWith(folder)).ToArray();
        Assert.Equal([$"/c /i /s:{folder}", $"/u /i /s:{folder}"], calls);
    }

    [Fact]
    public async Task Compress_SkipsUnticked_AndAlreadyCompressedPrograms()
    {
        var vm = new SoftCompressViewModel();
        var folders = new[] { TestSetup.NewDir("program"), TestSetup.NewDir("program") };
        vm.Softwares.Add(new SoftwareInfo { DisplayName = "Unticked", InstallPath = folders[0] });
        vm.Softwares.Add(new SoftwareInfo { DisplayName = "Done", InstallPath = folders[1], IsSelect = true, IsCompressed = true });

        await vm.CompressCommand.ExecuteAsync(null);

        Assert.Empty(vm.Histories);
        // The log may not exist yet if the script was never called, so a missing file counts as no
        // lines.
        Assert.DoesNotContain(File.Exists(CompactLog) ? File.ReadAllLines(CompactLog) : [], p => folders.Any(p.EndsWith));
    }
}
