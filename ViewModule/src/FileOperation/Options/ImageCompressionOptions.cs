using ViewModule.Enums;

namespace ViewModule.FileOperation.Options;

/// <summary>
/// 图片压缩参数
/// </summary>
public class ImageCompressionOptions : BaseOptions
{
     /// <summary>
     /// 压缩模式
     /// </summary>
     public ImageCompressMode? CompressMode { get; set; }
    /// <summary>
    /// 图片格式
    /// </summary>
    public ImageFormat ImageFormat { get; set; } = ImageFormat.Original;

    /// <summary>
    /// 宽度
    /// </summary>
    public uint? Width { get; set; }


    /// <summary>
    /// 高度
    /// </summary>
    public uint? Height { get; set; }

    /// <summary>
    /// 允许的最大值（KB大小）
    /// </summary>
    public uint? Value { get; set; }

    /// <summary>
    /// 按比例压缩 (百分比显示,传入0-1)
    /// </summary>
    public double? Ratio { get; set; }
}
