/*
 * Names a compression format and whether choosing it requires VIP.
 */
namespace ViewModule.Models;

/// <summary>
/// 压缩模式
/// </summary>
public record CompressFormat
{
    public string? Name { get; set; }

    public bool NeedVip { get; set; }
}
