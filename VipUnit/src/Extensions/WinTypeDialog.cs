/*
 * Shows a borderless, transparent window whose content is a UserControl inside a rounded mask
 * border, styled by a DialogInfo. Callers can also configure the control's view model and await
 * its result. The ShowDialog overloads move to the UI thread and build the window through
 * CreateDialogInternal. They can configure the view model, then show the window and bring it to
 * the front. A draggable dialog can drag the application's main window and its other visible owned
 * windows along with it. GetResultAsync completes when the window starts closing, usually through
 * the view model's CloseAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using System.Windows.Media;
using VipUnit.Card;
using System.Threading.Tasks;
using System.ComponentModel;
using Window = System.Windows.Window;

namespace VipUnit.Extensions
{
    public class WinTypeDialog : Window
    {
        /// <summary>
        /// 显示一个基于WINDOW的弹窗，一般用于几何体不规则的自定义类型的弹窗
        /// </summary>
        /// <typeparam name="T">用户控件类型，(子控件可依然为Window，主要借鉴在Border内嵌套的方式修饰Window的方框架效果实现不规则的弹窗)，</typeparam>
        /// <typeparam name="TVm">用户控件绑定的视图模型（勿绑定Window）</typeparam>
        /// <param name="hostCall">可进行扩展Window属性上的设置</param>
        /// <param name="owner">弹窗父对象</param>
        /// <param name="info">会话窗口的样式设置</param>
        /// <param name="initialize">可实现ViewModel内部的其他设置</param>
        /// <returns></returns>
        public static WinTypeDialog ShowDialog<T, TVm>(Action<Window> hostCall = null, Window owner = null, DialogInfo info = null, Action<TVm> initialize = null)
        where T : UserControl
        where TVm : class, new()
        {
            // The default info is created before the thread hop, so the re-run call receives the
            // same instance.
            info ??= new DialogInfo();
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(() => ShowDialog<T, TVm>(hostCall, owner, info, initialize));

            var host = CreateDialogInternal<T>(hostCall, owner, info);

            // Throws when the control's DataContext is not TVm, and the window is then never
            // shown.
            host.Initialize<TVm>(s => { initialize?.Invoke(s); });

            // 显示窗口
            host.Show();
            DialogWindow.FocusToTop(host);
            return host;
        }
        /// <summary>
        /// 显示一个基于WINDOW的弹窗，一般用于几何体不规则的自定义类型的弹窗
        /// </summary>
        /// <typeparam name="T">用户控件类型，(子控件可依然为Window，主要借鉴在Border内嵌套的方式修饰Window的方框架效果实现不规则的弹窗)，</typeparam>
        /// <param name="hostCall">可进行扩展Window属性上的设置</param>
        /// <param name="owner">弹窗父对象</param>
        /// <param name="info">会话窗口的样式设置</param>
        /// <returns></returns>
        public static WinTypeDialog ShowDialog<T>(Action<Window> hostCall = null, Window owner = null, DialogInfo info = null)
            where T : UserControl
        {
            info ??= new DialogInfo();
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(() => ShowDialog<T>(hostCall, owner, info));
            var host = CreateDialogInternal<T>(hostCall, owner, info);

            host.Show();
            DialogWindow.FocusToTop(host);
            return host;
        }

        private static WinTypeDialog CreateDialogInternal<T>(Action<Window> hostCall, Window owner, DialogInfo info)
            where T : UserControl
        {
            // 创建一个新的窗口
            var dialog = new WinTypeDialog
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                Title = info.Title ?? ""
            };
            // The host hook runs before content and size are set, so the size and position set
            // below override its values.
            hostCall?.Invoke(dialog);
            // A null background gives a black mask, a solid brush lends its colour, and any other
            // brush gives transparent; the opacity defaults to 0.1.
            var maskColor = new SolidColorBrush
            {
                Color = info.Background switch
                {
                    null => Colors.Black,
                    SolidColorBrush solid => solid.Color,
                    _ => Colors.Transparent
                },
                Opacity = info.MaskOpacity ?? 0.1
            };

            var maskBorder = new Border
            {
                Background = maskColor,
                CornerRadius = info.CornerRadius ?? new CornerRadius(0)
            };
            dialog.Content = maskBorder;
            // The window is painted with the same brush, so wherever the border covers it the tint
            // is layered twice.
            dialog.Background = maskColor;
            // 创建并初始化内容
            var view = Activator.CreateInstance<T>();
            view.VerticalAlignment = VerticalAlignment.Center;
            view.HorizontalAlignment = HorizontalAlignment.Center;
            // Sizes from the info replace the control's own; unset sizes stay NaN, meaning
            // automatic.
            view.Height = info.Height ?? view.Height;
            view.Width = info.Width ?? view.Width;
            maskBorder.Child = view;
            var thickness = info.Margin ?? new Thickness(5);
            if (info.IsDragElement)
            {

                WindowAttach.SetIsDragElement(dialog, true);
                // This runs when IsLayer is on and the main window is visible and not fully
                // transparent. Dragging the dialog then moves the main window so its corner sits
                // at the dialog's position minus the margin. Other visible owned windows shift by
                // the same amount.
                var moveWin = new EventHandler((_, _) =>
                {
                    if (info is { IsLayer: true } && Application.Current.MainWindow is { Visibility: Visibility.Visible, Opacity: not 0 })
                    {
                        // Example: dialog Left 105 with a left margin of 5 gives 100, so a main
                        // window at 80 moves to 100 and each other owned window moves 20 right.
                        var diffX = dialog.Left - thickness.Left;
                        var diffY = dialog.Top - thickness.Top;
                        var diffXMainWin = diffX - Application.Current.MainWindow.Left;
                        var diffYMainWin = diffY - Application.Current.MainWindow.Top;
                        // Differences under 0.1 on both axes count as aligned, and nothing moves.
                        if (Math.Abs(diffXMainWin) < 0.1 && Math.Abs(diffYMainWin) < 0.1) return;
                        Application.Current.MainWindow.Left = dialog.Left - thickness.Left;
                        Application.Current.MainWindow.Top = dialog.Top - thickness.Top;
                        foreach (Window childWin in Application.Current.MainWindow.OwnedWindows)
                        {
                            // Skips the dialog itself and any hidden or fully transparent window.
                            if (childWin == dialog || childWin.Visibility != Visibility.Visible || childWin.Opacity == 0) continue;
                            childWin.Left += diffXMainWin;
                            childWin.Top += diffYMainWin;
                        }
                    }
                });
                dialog.LocationChanged -= moveWin;
                dialog.LocationChanged += moveWin;
            }
            if (owner is not null)
            {
                // Covers the owner minus the margins, or the full owner from 0,0 when it is
                // maximized.
                if (info.AdaptiveToOwner)
                {
                    dialog.Height = CalculateWindowDimension(owner, thickness, true);
                    dialog.Width = CalculateWindowDimension(owner, thickness, false);
                    dialog.Left = owner.WindowState == WindowState.Maximized ? 0 : owner.Left + thickness.Left;
                    dialog.Top = owner.WindowState == WindowState.Maximized ? 0 : owner.Top + thickness.Top;
                }
                else
                {
                    // Otherwise the window wraps the control with padding.
                    SetSizeToContent(dialog, view);
                }
                dialog.Owner = owner;
                // The margins place an adaptive dialog at the Left and Top set above; any other is
                // centred on the owner when shown.
                dialog.WindowStartupLocation = info.AdaptiveToOwner ? WindowStartupLocation.Manual : WindowStartupLocation.CenterOwner;
            }
            else
            {
                SetSizeToContent(dialog, view);
            }


            return dialog;
        }

        /// <summary>
        /// Adds the 10-unit padding on both sides, so a 300 by 200 control gives a 320 by 220
        /// window.
        /// </summary>
        private static void SetSizeToContent(WinTypeDialog dialog, FrameworkElement content)
        {
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Padding = new Thickness(10);
            dialog.Width = content.Width + 20;
            dialog.Height = content.Height + 20;
        }

        /// <summary>
        /// Example: an owner 800 wide with left and right margins of 5 gives 790; a maximized owner
        /// keeps its full size.
        /// </summary>
        private static double CalculateWindowDimension(Window parent, Thickness margin, bool isHeight)
        {
            var dimension = isHeight ? parent.ActualHeight : parent.ActualWidth;
            if (parent.WindowState == WindowState.Maximized) return dimension;
            return isHeight
                ? dimension - margin.Top - margin.Bottom
                : dimension - margin.Left - margin.Right;
        }
    }

    /// <summary>
    /// These extensions reach the view model through the mask border's child, the layout that
    /// CreateDialogInternal builds.
    /// </summary>
    public static class WinTypeDialogExtension
    {
        public static WinTypeDialog Initialize<T>(this WinTypeDialog win, Action<T> action = null) where T : class
        {
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(() => win.Initialize(action));
            // Throws unless the content is a Border whose child's DataContext is T.
            if (win.Content is not Border maskBorder || maskBorder.Child is not FrameworkElement { DataContext: T vm })
                throw new InvalidOperationException($"未在用户控件中设置DataContext为{typeof(T).Name}");
            action?.Invoke(vm);
            return win;
        }

        public static async ValueTask<T> GetResultAsync<T>(this WinTypeDialog win)
        {
            // Content and the window's events belong to the UI thread, so calls from other
            // threads are re-run there.
            if (!Application.Current.Dispatcher.CheckAccess())
                return await Application.Current.Dispatcher.Invoke(() => win.GetResultAsync<T>());
            // Without a view model that exposes a T result, returns the default at once.
            if (win.Content is not Border { Child: FrameworkElement { DataContext: IDialogResultable<T> vm } })
                return default;
            var tcs = new TaskCompletionSource<T>();
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The view model ends the wait by invoking this, which closes the window on its
                // dispatcher.
                vm.CloseAction = () => win.Dispatcher.Invoke(win.Close);
            });
            win.Closing += OnClosing;
            win.Closed += OnClosed;
            return await tcs.Task.ConfigureAwait(false);

            // The result is captured when closing starts, so a later change to Result is not
            // returned.
            void OnClosing(object sender, CancelEventArgs e) => tcs.TrySetResult(vm.Result);

            // Runs once after the close and detaches both handlers and the CloseAction.
            void OnClosed(object sender, EventArgs e)
            {
                win.Closing -= OnClosing;
                win.Closed -= OnClosed;
                vm.CloseAction = null;
            }
        }
    }
}
