/*
 * Settings for one card: size, wait time, whether it stays open, animation and layout. The
 * defaults are no animation, Stack layout and StayOpen false.
 */
using ViewModule.Enums;

namespace ViewModule.Card;

public class CardInfo
{
    /// <summary>
    /// 切换后等待时间
    /// </summary>
    public int WaitTime { get; set; }

    /// <summary>
    /// 切换后是否保留
    /// </summary>
    public bool StayOpen { get; set; }=false;
    
    public double? Height{ get; set; }

    public double? Width { get; set; }
    
    
    /// <summary>
    /// 动画效果
    /// </summary>
    public CardAnimation Animation { get; set; }=CardAnimation.None;
    
    public double AnimationDuration { get; set; }
    public CardLayout Layout { get; set; } = CardLayout.Stack;
}
