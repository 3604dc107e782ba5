using System;

namespace ViewModule.Models;

public class FileParam
{
    /// <summary>
    /// Set once per instance: 32 hex digits with no hyphens ("N" format), read-only.
    /// </summary>
    public string RequestId { get; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// 源文件名
    /// </summary>
    public string[] SourceNames { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string? Password { get; set; }

    /// <summary>
    /// 输出文件
    /// </summary>
    public string? Output { get; set; }

    /// <summary>
    /// 输出后打开资源管理器显示
    /// </summary>
    public bool ShowInExplorer { get; set; }

    public bool DeleteSourceFile { get; set; }
}
