namespace ViewModule.Models;

/// <summary>
/// 关联文件
/// </summary>
public record AssociateFile
{
    /// <summary>
    /// 内容
    /// </summary>
    public string? Content { get; set; }

    /// <summary>
    /// 后缀名
    /// </summary>
    public string? Extension { get; set; }
}
