/*
 * Describes an installed application in a compression list: names, version and paths are plain
 * properties, while occupied size, selection and compressed state notify bound views through MVVM
 * Light's Set when they change.
 */
using GalaSoft.MvvmLight;

namespace ViewModule.Models;

public class SoftwareInfo : ViewModelBase
{
    public string Name { get; set; } // 内部名称
    public string DisplayName { get; set; } // 显示名称
    public string Version { get; set; } // 版本
    public string Publisher { get; set; } // 出版商
    public string InstallPath { get; set; } // 安装路径
    public string IconPath { get; set; } // 图标路径
    /// <summary>
    /// FolderSize is separate from OccupiedDiskSize, and changing it does not refresh bound views.
    /// </summary>
    public long FolderSize { get; set; } // 文件大小
    /// <summary>
    /// 占用磁盘大小
    /// </summary>
    private long occupiedDiskSize;
    public long OccupiedDiskSize
    {
        get { return occupiedDiskSize; }
        set { Set(ref occupiedDiskSize, value); }
    }

    /// <summary>
    /// 选中压缩软件
    /// </summary>
    private bool isSelect;
    public bool IsSelect
    {
        get { return isSelect; }
        set { Set(ref isSelect, value); }
    }

    /// <summary>
    /// 是否压缩
    /// </summary>
    private bool isCompressed;
    public bool IsCompressed
    {
        get { return isCompressed; }
        set { Set(ref isCompressed, value); }
    }
}
