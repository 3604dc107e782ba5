/*
 * Drives whole archive jobs through the program's Compressor and Decompressor against a real 7-Zip
 * binary, using files of random bytes so that compressed sizes stay close to the originals. Each
 * test builds options and wires the callbacks (Progress, ValidatePassword, ValidateResult,
 * ItemCompleted, OperationCompleted, SendBurialPoint) into lists. It then awaits the job and
 * checks both what the callbacks recorded and the files on disk. The cases cover split and
 * password archives, the retry after a wrong password, cancelling on a blank password, cancelling
 * mid-job, damaged input and quotes in paths.
 */
using Common.Enums;
using ViewModule.Structures;
using ViewModule.Utils;
using static TestSetup;

public class ArchiveJobTests
{
    [Fact]
    public async Task CompressThenListThenExtract_RoundTripsASplitPasswordArchive()
    {
        // Three files of 150,000 random bytes each barely compress, so the 7z output is far larger
        // than one 100 K part.
        var sources = RandomFiles(3, 150_000);
        // When a volume size is given, CompressAsync returns the .001 part, so ChangeExtension
        // below names the second part.
        var archive = await CompressAsync(sources, "7z", "pw 1", "100", "K");
        Assert.True(File.Exists(Path.ChangeExtension(archive, ".002")));
        // A second split into the same folder gets a new name: its parts are written, the first kept.
        var again = await CompressAsync(sources, "7z", null, "100", "K", Path.GetDirectoryName(archive));
        Assert.NotEqual(archive, again);
        Assert.True(File.Exists(Path.ChangeExtension(again, ".002")));

        // Listing is done without supplying any password, yet it still yields names, the unpacked
        // Size of 150,000 and the Encrypted flag of each entry.
        var listed = new ArchiveFile { FilePath = archive };
        Assert.True(await OperationUtil.TryLoadArchiveItemsAsync(listed));
        // Order() makes the check independent of the order in which 7-Zip stores the entries.
        Assert.Equal(["f0.bin", "f1.bin", "f2.bin"], listed.ArchiveItems.Select(i => i.Name).Order());
        Assert.All(listed.AllFileItems, i => Assert.True(i.Encrypted && i.Size == 150_000));

        var output = NewDir("x");
        var percents = new List<int>();
        var done = new List<bool>();
        // ValidatePassword answers every prompt with the right password, and DeleteSourceFile asks
        // for the archive to be removed once extraction succeeds.
        var options = new ViewModule.FileOperation.Options.DeCompressionOptions
        {
            SourceNames = [archive], Output = output, IsExplore = false, DeleteSourceFile = true,
            ValidatePassword = _ => ValueTask.FromResult("pw 1"),
            Progress = (p, _) => percents.Add(p), OperationCompleted = done.Add
        };
        await DecompressAsync(options);

        // OperationCompleted must fire exactly once and with true, and Progress must have reported
        // at least one percent.
        Assert.Equal([true], done);
        Assert.NotEmpty(percents);
        Assert.False(File.Exists(archive));
        // Each extracted file lands directly under output with its own name and must match its
        // source byte for byte.
        foreach (var source in sources)
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(output, Path.GetFileName(source))));
    }

    /// <summary>
    /// Runs for zip, plain 7z, and 7z with -mhe=on, the 7-Zip switch that also encrypts the file
    /// names.
    /// </summary>
    [Theory]
    [InlineData("zip", false)]
    [InlineData("7z", false)]
    [InlineData("7z", true)]
    public async Task WrongThenRightPassword_AsksAgainAndExtracts(string format, bool encryptNames)
    {
        var source = RandomFiles(1, 1000)[0];
        var archive = Path.Combine(NewDir("enc"), "a." + format);
        // The archive is made by calling 7-Zip directly rather than through Compressor, so that
        // -mhe can be chosen per case.
        await SevenZip.Compress($"a -t{format} \"{archive}\" \"{source}\" -p\"right\"{(encryptNames ? " -mhe=on" : "")}",
            null, null, CancellationToken.None);

        var results = new List<PasswordValidateType>();
        var output = NewDir("x");
        var asked = new List<int>();
        // ValidatePassword receives the attempt number: attempt 0 is answered "wrong" and attempt
        // 1 is answered "right".
        var options = new ViewModule.FileOperation.Options.DeCompressionOptions
        {
            SourceNames = [archive], Output = output, IsExplore = false, ValidateResult = results.Add,
            ValidatePassword = n => { asked.Add(n); return ValueTask.FromResult(n == 0 ? "wrong" : "right"); }
        };
        await DecompressAsync(options);

        // Every case asks twice, so the wrong password is noticed each time, but only the
        // header-encrypted 7z reports Error before Ok through ValidateResult; the others report
        // only the final Ok.
        Assert.Equal([0, 1], asked);
        Assert.Equal(encryptNames ? [PasswordValidateType.Error, PasswordValidateType.Ok] : [PasswordValidateType.Ok], results);
        // RandomFiles names its single file f0.bin, which is why that name is read back here.
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(output, "f0.bin")));
    }

    [Fact]
    public async Task BlankPassword_CancelsWithoutExtracting()
    {
        // With -mhe=on the names are hidden as well, so the password is needed before anything can
        // be listed.
        var archive = Path.Combine(NewDir("enc"), "a.7z");
        await SevenZip.Compress($"a -t7z \"{archive}\" \"{RandomFiles(1, 100)[0]}\" -p\"right\" -mhe=on", null, null, CancellationToken.None);
        var results = new List<PasswordValidateType>();
        // An answer of a single space must end as Cancel: ValidateResult gets only Cancel, and
        // nothing is written to the output folder.
        var options = new ViewModule.FileOperation.Options.DeCompressionOptions
        {
            SourceNames = [archive], Output = NewDir("x"), IsExplore = false, ValidateResult = results.Add,
            ValidatePassword = _ => ValueTask.FromResult(" ")
        };
        await DecompressAsync(options);

        Assert.Equal([PasswordValidateType.Cancel], results);
        Assert.Empty(Directory.GetFileSystemEntries(options.Output));
    }

    [Fact]
    public async Task CancelFromTheProgressDialog_StopsExtraction()
    {
        // Forty files of 200,000 random bytes give the job enough steps for the cancel to land
        // before the end.
        var archive = await CompressAsync(RandomFiles(40, 200_000), "7z", "pw");
        var output = NewDir("x");
        var options = new ViewModule.FileOperation.Options.DeCompressionOptions
        {
            SourceNames = [archive], Output = output, IsExplore = false, DeleteSourceFile = true,
            ValidatePassword = _ => ValueTask.FromResult("pw")
        };
        var completed = false;
        options.OperationCompleted = _ => completed = true;
        var items = new List<bool>();
        options.ItemCompleted = (ok, _, _) => items.Add(ok);
        var events = new List<string>();
        options.SendBurialPoint = e => events.Add(e.EventName);
        // The progress dialog's Close cancels the options' source; here the first report does.
        options.Progress = (_, _) => options.CancellationTokenSource.Cancel();
        await DecompressAsync(options);
        // The delay gives any work still running after DecompressAsync returns time to stop before
        // the checks.
        await Task.Delay(500);
        // The cancel is sent, and the item is reported neither done nor failed.
        Assert.Contains("file_ucp_cancel", events);
        Assert.Empty(items);

        // The files are counted twice, 500 ms apart. An equal count shows that extraction has
        // stopped, and a count of at most 39 of 40 shows that it stopped early.
        var extracted = Directory.GetFiles(output).Length;
        await Task.Delay(500);
        Assert.InRange(extracted, 0, 39);
        Assert.Equal(extracted, Directory.GetFiles(output).Length);
        // DeleteSourceFile was set, yet the archive must remain because the job did not finish,
        // and OperationCompleted must not fire.
        Assert.True(File.Exists(archive));
        Assert.False(completed);
    }

    [Fact]
    public async Task ADamagedArchive_IsReportedFailedOnly()
    {
        // A zip of 200,000 random bytes is mostly entry data, so offset 100,000 lies well inside
        // that data, away from the headers at either end.
        var archive = await CompressAsync(RandomFiles(1, 200_000), "zip");
        var data = File.ReadAllBytes(archive);
        data[100_000] ^= 0xff;
        File.WriteAllBytes(archive, data);
        var items = new List<bool>();
        var done = new List<bool>();
        // Error gets a handler that drops the exception, so the failure is seen only through
        // ItemCompleted and OperationCompleted.
        var options = new ViewModule.FileOperation.Options.DeCompressionOptions
        {
            SourceNames = [archive], Output = NewDir("x"), IsExplore = false, ItemCompleted = (ok, _, _) => items.Add(ok),
            OperationCompleted = done.Add, Error = _ => { }
        };
        await DecompressAsync(options);

        // The single item is reported as failed once, and OperationCompleted is never called.
        Assert.Equal([false], items);
        Assert.Empty(done);
    }

    [Fact]
    public async Task CancelPartWay_StopsCompressionWithoutReportingDone()
    {
        // 50,000,000 random bytes take long enough at level 1 for the cancel to land mid-way,
        // which keeps the output under 40,000,000 bytes.
        var source = RandomFiles(1, 50_000_000)[0];
        var percents = new List<int>();
        var done = new List<bool>();
        var options = new ViewModule.FileOperation.Options.CompressionOptions
        {
            SourceNames = [source], Output = NewDir("out"), CompressFormat = new ViewModule.Models.CompressFormat { Name = "7z" },
            CompressLevel = new ViewModule.Models.CompressLevel { Level = 1 }, OperationCompleted = done.Add
        };
        // Cancel is requested at the first report above 0%, so at least one positive percent is
        // always recorded.
        options.Progress = (p, _) => { percents.Add(p); if (p > 0) options.CancellationTokenSource.Cancel(); };
        await Compressor(options).Compress();

        // options.Output is read as the package path, just as CompressAsync reads Option.Output; a
        // missing file counts as 0 bytes.
        var written = File.Exists(options.Output) ? new FileInfo(options.Output).Length : 0;
        // The size is read again 500 ms later; an unchanged size shows that writing has stopped.
        await Task.Delay(500);
        Assert.Equal(written, File.Exists(options.Output) ? new FileInfo(options.Output).Length : 0);
        Assert.InRange(written, 0, 40_000_000);
        Assert.Contains(percents, p => p > 0);
        Assert.Empty(done);
    }

    [Fact]
    public async Task AQuoteInAPath_IsRejectedBefore7ZipStarts()
    {
        // Listing returns false for an archive path that contains a quote.
        Assert.False(await new ArchiveFile { FilePath = Path.Combine(NewDir("q"), "a\"b.zip") }.TryLoadArchiveItems());

        var archive = new ArchiveFile { FilePath = await CompressAsync(RandomFiles(1, 10), "zip") };
        Assert.True(await archive.TryLoadArchiveItems());
        Assert.True(await archive.TryGetArchivePassword());
        // Inside a quoted argument, this quote would close the output path and leave -y and -o to
        // be read as further switches, so TryDecompress must throw ArgumentException instead.
        var output = Path.Combine(NewDir("q"), "x\" -y -o\"elsewhere");
        await Assert.ThrowsAsync<ArgumentException>(() => archive.TryDecompress(output));
    }
}
