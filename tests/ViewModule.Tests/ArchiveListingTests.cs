/*
 * Checks two parsers of 7-Zip console text without running 7-Zip: ArchiveFile.LoadItems, fed the
 * lines of a technical listing, and ProgressInfo, fed single progress lines.
 */
using ViewModule.Extensions;
using ViewModule.Models;
using ViewModule.Structures;

public class ArchiveListingTests
{
    // "7z l -slt -sccWIN" of an archive with two files at its root, as 7-Zip prints it on Windows.
    private const string Listing = """

        7-Zip 23.01 (x64) : Copyright (c) 1999-2023 Igor Pavlov : 2023-06-20

        Scanning the drive for archives:
        1 file, 1210 bytes (2 KiB)

        Listing archive: C:\t\a.7z

        --
        Path = C:\t\a.7z
        Type = 7z
        Physical Size = 1210

        ----------
        Path = report.docx
        Size = 10240
        Packed Size = 1100
        Modified = 2024-05-02 11:30:00.1234567
        Created = 2024-05-01 09:00:00.0000000
        Accessed = 2024-05-03 18:45:10.5000000
        Attributes = A
        Encrypted = +
        Method = LZMA2:24 7zAES:19

        Path = \notes.txt
        Size = 7
        Packed Size = 0
        Modified = 2023-01-01 00:00:00
        Attributes = A
        Encrypted = -

        """;

    [Fact]
    public void LoadItems_ReadsEachEntrysSizesTimesAndEncryption()
    {
        var archive = new ArchiveFile();
        // The listing is split on \n and blank lines are dropped before LoadItems sees it; the
        // block above the dashes describes the archive itself and must not become item 0.
        archive.LoadItems(Listing.Split('\n').Where(l => l.Length > 0).ToList());

        // Both entries sit at the root and there are no folders, so the top-level items and all
        // file items form the same list.
        Assert.Equal(archive.AllFileItems, archive.ArchiveItems);
        var (report, notes) = (archive.AllFileItems[0], archive.AllFileItems[1]);
        // Times keep only whole seconds, so the fraction .1234567 is dropped.
        Assert.Equal(("report.docx", 10240L, 1100L, true, false), (report.Path, report.Size, report.PackedSize, report.Encrypted, report.IsFolder));
        Assert.Equal(("2024-05-02 11:30:00", "2024-05-01 09:00:00", "2024-05-03 18:45:10"), (report.ModifiedTime, report.CreatedTime, report.AccessedTime));
        // The leading backslash of \notes.txt is removed from Path, and an entry with no Created
        // line gets a null CreatedTime.
        Assert.Equal(("notes.txt", 7L, false, null), (notes.Path, notes.Size, notes.Encrypted, notes.CreatedTime));
    }

    /// <summary>
    /// Percent is the first number followed by %, even with backspaces and a file name after it. A
    /// line with no percent gives a null Percent and keeps the whole line as Info, while a line
    /// with a percent leaves Info null.
    /// </summary>
    [Theory]
    [InlineData("  0%\b\b\b\b    \b\b\b\b- f1.bin", 0, null)]
    [InlineData(" 10% 3\b\b\b\b\b\b      \b\b\b\b\b\b- f13.bin", 10, null)]
    [InlineData("12% of 50%", 12, null)]
    [InlineData("Everything is Ok", null, "Everything is Ok")]
    public void ProgressInfo_TakesTheFirstPercentOrKeepsTheLine(string line, int? percent, string? info)
    {
        var progress = new ProgressInfo(line);
        Assert.Equal((percent, info), (progress.Percent, progress.Info));
    }
}
