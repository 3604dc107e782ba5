using System.Collections.ObjectModel;
using System.IO;

namespace ViewModule.Models;

/// <summary>
/// 压缩内部层级文件
/// </summary>
public record ArchiveItem
{
    /// <summary>
    /// 路径
    /// </summary>
    public string? Path { get; set; }

    /// <summary>
    /// 文件名
    /// </summary>
    public string? Name => System.IO.Path.GetFileName(Path);

    /// <summary>
    /// 是否是文件夹
    /// </summary>
    public bool IsFolder { get; set; }

    /// <summary>
    /// 是否加密
    /// </summary>
    public bool Encrypted { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string? Password { get; set; }

    /// <summary>
    /// 未压缩文件大小
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// 压缩文件大小
    /// </summary>
    public long PackedSize { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public string? ModifiedTime { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public string? CreatedTime { get; set; }

    /// <summary>
    /// 访问时间
    /// </summary>
    public string? AccessedTime { get; set; }

    /// <summary>
    /// 子压缩文件
    /// </summary>
    public ObservableCollection<ArchiveItem> SubArchiveItems { get; } = [];

    /// <summary>
    /// 父级目录
    /// </summary>
    public ArchiveItem? ParentDirItem { get; set; }

    /// <summary>
    /// 是否是后退项
    /// </summary>
    public bool IsBackItem { get; set; }

    /// <summary>
    /// 是否为根目录
    /// </summary>
    public bool IsRootDirectory { get; set; }
}
