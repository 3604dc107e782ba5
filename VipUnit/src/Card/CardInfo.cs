/*
 * Holds options for showing a card: animation and duration, wait time, stay-open flag, optional
 * size, and layout (Stack by default).
 */
using System.Windows;
using VipUnit.Enums;

namespace VipUnit.Card
{
    public class CardInfo
    {
        public CardAnimation Animation { get; set; }
        public double AnimationDuration { get; set; }
        public int WaitTime { get; set; } = 0;
        public bool StayOpen { get; set; } = false;
        public double? Height { get; set; }
        public double? Width { get; set; }
        public CardLayout Layout { get; set; } = CardLayout.Stack;
    }
}
