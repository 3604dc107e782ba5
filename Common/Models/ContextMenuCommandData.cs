namespace Common.Models;

/// <summary>
/// The job passed as JSON on the main program's command line (Explorer context menu, notice
/// program): a command name and its file arguments.
/// </summary>
public class ContextMenuCommandData
{
    public string Command { get; set; }

    public string[] Arguments { get; set; }
}
