using System.Windows;
using System.Windows.Media;

namespace ViewModule.Card;

/// <summary>
/// Dialog display settings. Null size, margin, corner radius and background mean no value was
/// given. Mask opacity defaults to 0.1, and dragging, owner fitting and layer mode default to on.
/// </summary>
public class DialogInfo
{
    /// <summary>
    /// 宽度
    /// </summary>
    public double? Width { get; set; }

    /// <summary>
    /// 高度
    /// </summary>
    public double? Height { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    /// 外边距
    /// </summary>
    public Thickness? Margin { get; set; }

    /// <summary>
    /// 圆角
    /// </summary>
    public CornerRadius? CornerRadius { get; set; }

    /// <summary>
    /// 背景颜色
    /// </summary>
    public Brush? Background { get; set; }

    /// <summary>
    /// 蒙版透明度
    /// </summary>
    public double? MaskOpacity { get; set; } = 0.1;

    /// <summary>
    /// 是否拖动元素
    /// </summary>
    public bool IsDragElement { get; set; } = true;

    /// <summary>
    /// 自适应父容器
    /// </summary>
    public bool AdaptiveToOwner { get; set; } = true;

    /// <summary>
    /// 图层模式
    /// </summary>
    public bool IsLayer { get; set; } = true;
}
