// Stand-in for HandyControl's HandyControl.Tools.AnimationHelper: builds the double animations CardPopup runs.
using System.Windows;
using System.Windows.Media.Animation;

namespace HandyControl.Tools;

public static class AnimationHelper
{
    public static DoubleAnimation CreateAnimation(double toValue, double milliseconds = 200) =>
        new(toValue, new Duration(TimeSpan.FromMilliseconds(milliseconds)))
        {
            EasingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut }
        };
}
