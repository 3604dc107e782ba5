namespace PluginCommon.Options;

public class IdPhotoPluginOption : BasePluginOption
{
    /// <summary>Extension of the written photo, with its dot, e.g. ".png".</summary>
    public string OutExtension { get; set; }

    /// <summary>New background colour as "#RRGGBB".</summary>
    public string BackgroundColor { get; set; }
}
