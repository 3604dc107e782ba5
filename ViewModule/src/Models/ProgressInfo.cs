/*
 * Parses one progress line: digits before a percent sign become Percent, otherwise the whole line
 * becomes Info.
 */
using System.Text.RegularExpressions;

namespace ViewModule.Models;

public record ProgressInfo
{
    public int? Percent { get; }
    public string Info { get; }

    public ProgressInfo(string line)
    {
        // For "copy 45% done", Percent is 45 and Info stays null.
        var match = Regex.Match(line, @"(?<p>[0-9]+)%");
        if (match.Success)
            Percent = int.Parse(match.Groups["p"].Value);
        else
            Info = line;
    }
}
