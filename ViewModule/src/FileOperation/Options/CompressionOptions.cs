using ViewModule.Models;

namespace ViewModule.FileOperation.Options;

/// <summary>
/// 压缩选项
/// </summary>
public class CompressionOptions : BaseOptions
{
    /// <summary>
    /// 压缩格式
    /// </summary>
    public CompressFormat CompressFormat { get; set; }

    /// <summary>
    /// 分卷大小
    /// </summary>
    public string VolumeSize { get; set; }

    /// <summary>
    /// 分卷单位
    /// </summary>
    public VolumeUnit VolumeUnit { get; set; }

    /// <summary>
    /// 压缩等级
    /// </summary>
    public CompressLevel CompressLevel { get; set; }
}
