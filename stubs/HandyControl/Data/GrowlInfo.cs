// Stand-in for HandyControl's HandyControl.Data.GrowlInfo: what a Growl message shows and where.
using System.Windows;

namespace HandyControl.Data;

public class GrowlInfo
{
    public string Message { get; set; }

    /// <summary>Seconds before the message closes by itself.</summary>
    public int WaitTime { get; set; } = 6;

    /// <summary>The Growl.Token of the panel that shows the message.</summary>
    public string Token { get; set; }

    public bool ShowCloseButton { get; set; } = true;

    public bool ShowDateTime { get; set; } = true;

    public FlowDirection FlowDirection { get; set; } = FlowDirection.LeftToRight;
}
