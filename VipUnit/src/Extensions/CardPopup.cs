/*
 * Shows a borderless, transparent window that hosts a new instance of a UserControl type at the
 * bottom-right of the desktop work area, optionally stacked above earlier cards. Both ShowCard
 * overloads end in the CardInfo one. That overload moves itself onto the UI thread and shows the
 * window so its size is measured. It then computes positions, wires an animated close through a
 * Closing handler and a shared canClose flag, plays the entry animation, and starts a background
 * countdown that closes the card unless StayOpen is set.
 */
using HandyControl.Tools;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VipUnit.Card;
using VipUnit.Enums;

namespace VipUnit.Extensions;

/// <summary>
/// 可视化弹出框，显示在右下角
/// </summary>
public class CardPopup : Window
{
    /// <summary>
    /// Packs the loose arguments into a CardInfo; a null height or width keeps the control's own
    /// size.
    /// </summary>
    public static CardPopup ShowCard<T>(CardAnimation animation = CardAnimation.None, double duration = 1000,
        CardLayout layout = CardLayout.Stack, int waitTime = 0,
         double? height = null, double? width = null, bool stayOpen = false) where T : UserControl
    {
        var card = new CardInfo()
        {
            WaitTime = waitTime,
            Height = height,
            Width = width,
            Animation = animation,
            AnimationDuration = duration,
            Layout = layout,
            StayOpen = stayOpen
        };
        // 展示卡片
        return ShowCard<T>(card);
    }

    public static CardPopup ShowCard<T>(CardInfo card) where T : UserControl
    {
        // Off the UI thread the whole call re-runs synchronously through the application
        // dispatcher, so the caller still gets the popup back.
        if (!Application.Current.Dispatcher.CheckAccess()) return Application.Current.Dispatcher.Invoke(new Func<CardPopup>(() => ShowCard<T>(card)));

        // Opacity starts at 0 so the window stays invisible while it is shown and measured; every
        // entry branch except Fade then sets it to 1.
        var popup = new CardPopup()
        {
            WindowStyle = WindowStyle.None,
            ShowInTaskbar = false,
            AllowsTransparency = true,
            ResizeMode = ResizeMode.NoResize,
            // 透明展示
            Opacity = 0,
            // 根据子元素的宽高，调节自身宽高
            SizeToContent = SizeToContent.WidthAndHeight,
            Background = Brushes.Transparent,
        };
        // 显示窗口
        var view = Activator.CreateInstance<T>();

        view.VerticalAlignment = VerticalAlignment.Center;
        view.HorizontalAlignment = HorizontalAlignment.Center;

        view.Height = card.Height ?? view.Height;
        view.Width = card.Width ?? view.Width;

        // 设置内容
        popup.Content = view;
        // Show must come before the position math, because ActualWidth and ActualHeight hold real
        // values only after the window has been shown.
        popup.Show();

        // 强制将窗体置顶, 否则会被主窗体遮住
        DialogWindow.FocusToTop(popup);

        // 窗体的位置 原始
        var desktopWorkingArea = SystemParameters.WorkArea;
        // 左侧
        var right = desktopWorkingArea.Width - popup.ActualWidth;
        var bottm = desktopWorkingArea.Height - popup.ActualHeight;

        if (card.Layout == CardLayout.Stack)
        {
            // Show already added this popup to Application.Windows, so the count includes it.
            // Example: a work area 1040 high, a card 200 high and two open cards give Top = 1040 -
            // 200 * 2 = 640.
            var currentIndex = Math.Max(Application.Current.Windows.OfType<CardPopup>().Count(), 1);
            bottm = desktopWorkingArea.Height - popup.ActualHeight * currentIndex;
        }
        
        // 标记是否已经可以执行退出
        var canClose = false;

        // 关闭时需要动画
        popup.Closing += (sender, e) =>
        {
            // The first Close on an animated card cancels itself and starts the exit animation;
            // Completed calls Close again, and canClose lets that second call through.
            if (canClose) return;
            switch (card.Animation)
            {
                // None and any unlisted value close at once, without animation.
                default:
                    break;
                case CardAnimation.HorizontalMove:
                    // 向右边消失的动画
                    var animation = AnimationHelper.CreateAnimation(desktopWorkingArea.Width, card.AnimationDuration);
                    animation.Completed += (_, _) =>
                    {
                        popup.Close();
                    };
                    // Slides Left to the work-area width, past the right edge.
                    popup.BeginAnimation(LeftProperty, animation);
                    e.Cancel = true;
                    canClose = true;
                    break;
                case CardAnimation.VerticalMove:
                    var verticalAnimation = AnimationHelper.CreateAnimation(desktopWorkingArea.Height, card.AnimationDuration);
                    verticalAnimation.Completed += (_, _) =>
                    {
                        popup.Close();
                    };
                    popup.BeginAnimation(TopProperty, verticalAnimation);
                    e.Cancel = true;
                    canClose = true;
                    break;
                case CardAnimation.Fade:
                    var fadeAnimation = AnimationHelper.CreateAnimation(0, card.AnimationDuration);
                    fadeAnimation.Completed += (_, _) =>
                    {
                        popup.Close();
                    };
                    popup.BeginAnimation(OpacityProperty, fadeAnimation);
                    e.Cancel = true;
                    canClose = true;
                    break;
            }
        };

        // 设置动画
        switch (card.Animation)
        {
            // Default and None put the card straight into its slot; the other cases start it off
            // screen or transparent and animate it in.
            default:
            case CardAnimation.None:
                popup.Opacity = 1;
                popup.Left = right;
                popup.Top = bottm;
                break;
            case CardAnimation.HorizontalMove:
                popup.Opacity = 1;
                popup.Left = desktopWorkingArea.Width;
                popup.Top = bottm;
                popup.BeginAnimation(LeftProperty, AnimationHelper.CreateAnimation(right, card.AnimationDuration));
                break;
            case CardAnimation.VerticalMove:
                popup.Opacity = 1;
                popup.Left = right;
                popup.Top = desktopWorkingArea.Height;
                popup.BeginAnimation(TopProperty, AnimationHelper.CreateAnimation(bottm, card.AnimationDuration));
                break;
            case CardAnimation.Fade:
                popup.Left = right;
                popup.Top = bottm;
                // Opacity is still 0 from construction, so only this fade brings the card into
                // view.
                popup.BeginAnimation(OpacityProperty, AnimationHelper.CreateAnimation(1, card.AnimationDuration));
                break;
        }
        // 如果不停留，则自动关闭弹窗
        Task.Run(async () =>
        {
            int tick = 0;
            if (!card.StayOpen)
            {
                // A WaitTime of 0 means 5. With no hover, the loop closes the card after its fifth
                // one-second delay.
                var time = (card.WaitTime == 0 ? 5 : card.WaitTime);
                while (true)
                {
                    // 当鼠标位于弹窗中时，则重置超时时间
                    popup.Dispatcher.Invoke(() =>
                    {
                        // IsMouseOver must be read on the UI thread; hovering resets tick, which
                        // restarts the countdown.
                        if (popup.IsMouseOver)
                        {
                            tick = 0;
                        }
                    });

                    tick++;
                    await Task.Delay(1000);
                    // 当超时时间到了
                    if (tick >= time)
                    {
                        // Close passes through the Closing handler, so the exit animation still
                        // plays.
                        popup.Dispatcher.Invoke(popup.Close);
                        break;
                    }
                }
            }
        });
        return popup;
    }
}
