/*
 * Slides an element in horizontally each time it becomes visible, provided AnimationEnable is true
 * on it. The enable callback keeps at most one IsVisibleChanged subscription. Becoming visible
 * animates X on a TranslateTransform from one full width off to 0 over 0.3 s, and Direction picks
 * the side.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace ViewModule.Behaviors;

public static class VisibilityTriggerBehavior
{
    public static readonly DependencyProperty DirectionProperty =
        DependencyProperty.RegisterAttached("Direction", typeof(FadeDirection), typeof(VisibilityTriggerBehavior),
            new PropertyMetadata(FadeDirection.LeftToRight));

    public static readonly DependencyProperty AnimationEnableProperty =
        DependencyProperty.RegisterAttached("AnimationEnable", typeof(bool), typeof(VisibilityTriggerBehavior),
            new PropertyMetadata(false, OnAnimationEnableChanged));


    public static FadeDirection GetDirection(DependencyObject obj)
    {
        return (FadeDirection)obj.GetValue(DirectionProperty);
    }

    public static void SetDirection(DependencyObject obj, FadeDirection value)
    {
        obj.SetValue(DirectionProperty, value);
    }

    public static bool GetAnimationEnable(DependencyObject obj)
    {
        return (bool)obj.GetValue(AnimationEnableProperty);
    }

    public static void SetAnimationEnable(DependencyObject obj, bool value)
    {
        obj.SetValue(AnimationEnableProperty, value);
    }


    private static void OnAnimationEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element) return;

        if ((bool)e.NewValue)
        {
            // Removing first leaves exactly one handler attached.
            element.IsVisibleChanged -= OnIsVisibleChanged;
            element.IsVisibleChanged += OnIsVisibleChanged;
        }
        else
        {
            element.IsVisibleChanged -= OnIsVisibleChanged;
        }
    }

    private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only the change to visible animates; becoming hidden does nothing.
        if (sender is FrameworkElement element && element.IsVisible) PlaySlideInAnimation(element);
    }

    private static void PlaySlideInAnimation(FrameworkElement targetElement)
    {
        // Any other RenderTransform, such as a scale or a group, is replaced by a new
        // TranslateTransform.
        if (targetElement.RenderTransform is not TranslateTransform transform)
        {
            transform = new TranslateTransform();
            targetElement.RenderTransform = transform;
        }


        // Queued at Loaded priority so it runs after pending layout and ActualWidth holds the
        // visible size; for example, width 200 starts at -200 with LeftToRight and at 200 with
        // RightToLeft.
        targetElement.Dispatcher.BeginInvoke(new Action(delegate
        {
            var animation = new DoubleAnimation
            {
                From = GetDirection(targetElement) == FadeDirection.RightToLeft
                    ? targetElement.ActualWidth
                    : -targetElement.ActualWidth,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.3),
                FillBehavior = FillBehavior.HoldEnd
            };

            // HoldEnd keeps X at 0 afterwards; SnapshotAndReplace restarts from the current value
            // if a slide is still running.
            transform.BeginAnimation(TranslateTransform.XProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }), DispatcherPriority.Loaded);
    }
}

/// <summary>
/// Side the slide starts from; LeftToRight, the zero value, is the Direction default.
/// </summary>
public enum FadeDirection
{
    LeftToRight, // 左滑入动画
    RightToLeft // 右滑入动画
}
