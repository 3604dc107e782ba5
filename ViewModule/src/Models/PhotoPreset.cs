/*
 * Describes a photo size preset in both millimetres and pixels.
 */
namespace ViewModule.Models;

public class PhotoPreset
{
    public string Name { get; set; }

    public int PixelWidth { get; set; }

    public int PixelHeight { get; set; }

    public double MmWidth { get; set; }

    public double MmHeight { get; set; }

    /// <summary>
    /// F0 rounds millimetres, so a width of 34.6 mm shows as 35.
    /// </summary>
    public string DisplayName => $"{Name} ({MmWidth:F0}*{MmHeight:F0}mm {PixelWidth}*{PixelHeight}px)";
}
