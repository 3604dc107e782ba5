using System.Windows;
using System.Windows.Media;

namespace VipUnit.Card
{
    /// <summary>
    /// Options read by WinTypeDialog. A null Width or Height keeps the control's size, a null
    /// Margin means 5 and a null CornerRadius means 0. Only a solid Background keeps its colour.
    /// IsLayer matters only when IsDragElement is true.
    /// </summary>
    public class DialogInfo
    {
        /// <summary>
        /// 背景框宽度（不宜过窄）
        /// </summary>
        public double? Width { get; set; }
        /// <summary>
        /// 背景框高度（不宜过矮）
        /// </summary>
        public double? Height { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 边距（可为负数）
        /// </summary>
        public Thickness? Margin { get; set; }
        /// <summary>
        /// 圆角
        /// </summary>
        public CornerRadius? CornerRadius { get; set; }
        /// <summary>
        /// 背景色（不能透明）
        /// </summary>
        public Brush Background { get; set; }
        /// <summary>
        /// 背景色遮罩层透明度，如果背景色设置为Colors.Transparent，最好将该值也设置为有效的透明度，默认为0.1
        /// </summary>
        public double? MaskOpacity { get; set; } = 0.1;
        /// <summary>
        /// 会话窗口是否可以拖动，默认可拖动
        /// </summary>
        public bool IsDragElement { get; set; } = true;
        /// <summary>
        /// 是否跟随主窗口
        /// </summary>
        public bool AdaptiveToOwner { get; set; } = true;
        /// <summary>
        /// 是否跟随主窗口移动
        /// </summary>
        public bool IsLayer { get; set; } = true;
    }
}
