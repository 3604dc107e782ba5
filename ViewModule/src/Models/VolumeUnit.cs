namespace ViewModule.Models;

/// <summary>
/// 盘符信息
/// </summary>
public record VolumeUnit
{
    /// <summary>
    /// 盘符描述，如：本地磁盘（C:）
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 盘符，如 C:
    /// </summary>
    public string Unit { get; set; }
}
