/*
 * Builds borderless, transparent host windows around a UserControl and waits for a result from the
 * control's view model. ShowWindow only creates and sizes the window, stores the modal flag on it
 * and returns the control. Initialize then configures the view model, and GetResultAsync finds the
 * host window, shows it, and completes when the view model's CloseAction runs or the window
 * closes. The other helpers size a window to its owner, swap the main window, bring a window to
 * the front and centre it.
 */
using Common.Utils;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using Window = System.Windows.Window;

namespace VipUnit.Extensions;

/// <summary>
/// 针对MVVM的对话框，除对话框页面，还需编写相关的视图模型
/// </summary>
public static class DialogWindow
{
    /// <summary>
    /// 显示一个自定义会话窗口
    /// </summary>
    /// <typeparam name="T">UserControl用户控件</typeparam>
    /// <param name="dependency">扩展一些Window的属性和Window主题</param>
    /// <param name="owner">设置弹窗父对象</param>
    /// <param name="opacity">背景透明度，默认0.1</param>
    /// <param name="contentWidth">内容区域宽度，默认为用户控件设置宽度</param>
    /// <param name="contentHeight">内容区域高度，默认为用户控件设置高度</param>
    /// <param name="title">窗口的标题</param>
    /// <param name="margin">整体布局的外边界值，该值会决定着会话窗口显示的位置（基于Owner设置的位置）</param>
    /// <param name="radius">布局样式圆角值</param>
    /// <param name="isModal">窗口布局样式是否为模态</param>
    /// <param name="isDragElement">窗口是否可拖动</param>
    /// <param name="adaptiveToOwner">布局样式是否适应Owner大小</param>
    /// <returns></returns>
    public static T ShowWindow<T>(Window owner = null, double opacity = 0.1, double? contentWidth = default, double? contentHeight = default, Action<Window> dependency = null, string title = default, Thickness? margin = default, CornerRadius? radius = default, bool isModal = false, bool isDragElement = false, bool adaptiveToOwner = true) where T : UserControl
    {
        // Set inside the dispatcher call and returned after it, since Invoke runs the lambda
        // synchronously.
        var view = default(T);
        Application.Current.Dispatcher.Invoke(() =>
        {
            var thickness = margin ?? new Thickness(5);
            // The gray backdrop's alpha is opacity times 255, so the default 0.1 gives an alpha of
            // 25 (the cast truncates 25.5).
            var dialog = new Window
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 128, 128, 128)),
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = title ?? "",
            };

            if (isDragElement)
                WindowAttach.SetIsDragElement(dialog, true);

            view = Activator.CreateInstance<T>();
            view.VerticalAlignment = VerticalAlignment.Center;
            view.HorizontalAlignment = HorizontalAlignment.Center;
            // An unset size on the control stays NaN, which WPF treats as automatic.
            view.Height = contentHeight ?? view.Height;
            view.Width = contentWidth ?? view.Width;

            if (owner is not null)
            {
                if (adaptiveToOwner)
                {
                    // Covers the owner minus the margins, or the whole owner from 0,0 when it is
                    // maximized.
                    dialog.Height = CalculateWindowDimension(owner, thickness, true);
                    dialog.Width = CalculateWindowDimension(owner, thickness, false);
                    dialog.Left = owner.WindowState == WindowState.Maximized ? 0 : owner.Left + thickness.Left;
                    dialog.Top = owner.WindowState == WindowState.Maximized ? 0 : owner.Top + thickness.Top;
                }
                else
                {
                    // A 10-unit padding on each side is why 20 is added, so a 300 by 200 control
                    // gives 320 by 220.
                    dialog.SizeToContent = SizeToContent.WidthAndHeight;
                    dialog.Padding = new Thickness(10);
                    dialog.Width = view.Width + 20;
                    dialog.Height = view.Height + 20;
                }
                dialog.Owner = owner;
                // The margins place an adaptive dialog; any other is centred on the owner.
                dialog.WindowStartupLocation = adaptiveToOwner ? WindowStartupLocation.Manual : WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.SizeToContent = SizeToContent.WidthAndHeight;
                dialog.Padding = new Thickness(10);
                dialog.Width = view.Width + 20;
                dialog.Height = view.Height + 20;
            }
            // The inner mask is black at the same alpha, layered over the gray window background,
            // with the requested corner radius.
            var maskBorder = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 0, 0, 0)),
                CornerRadius = radius ?? new CornerRadius(0),
            };
            dialog.Content = maskBorder;
            maskBorder.Child = view;
            // GetResultAsync reads this flag to choose between ShowDialog and Show.
            AttachedProperty<string, bool>.Set(dialog, "isModal", isModal);
            // The caller's hook runs last, so it can override any property set above.
            dependency?.Invoke(dialog);

        });
        return view;
    }

    /// <summary>
    /// 初始化用户控件
    /// </summary>
    /// <typeparam name="T">ViewModel</typeparam>
    /// <param name="control">用户控件</param>
    /// <param name="action">提供ViewModel操作的委托</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static UserControl Initialize<T>(this UserControl control, Action<T> action = null) where T : class
    {
        // Throws when the control's DataContext is not T; otherwise runs the action on it and
        // returns the control for chaining.
        if (control.DataContext is T vm)
            action?.Invoke(vm);
        else
            throw new InvalidOperationException($"未在用户控件中设置DataContext为{typeof(T).Name}");
        return control;
    }

    /// <summary>
    /// 嵌入并等待结果返回
    /// </summary>
    /// <typeparam name="T">用户控件内偏移视图模型类型</typeparam>
    /// <param name="control">用户控件</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static async ValueTask<T> GetResultAsync<T>(this UserControl control)
    {
        T result = default;
        // Invoke returns the async lambda's Task, which is awaited so that result is filled in
        // before returning.
        await Application.Current.Dispatcher.Invoke(async () =>
        {
            if (control.DataContext is not IDialogResultable<T> viewModel)
                throw new InvalidOperationException($"DataContext 必须实现 IDialogResult<{typeof(T).Name}>");
            var tcs = new TaskCompletionSource<T>();
            var window = Window.GetWindow(control);
            // A control outside any window ends the call with the default result and nothing
            // shown.
            if (window is null) return;
            // The view model calls this to close the window and complete the wait with its current
            // Result; a failure completes it with the exception.
            viewModel.CloseAction = () =>
            {
                try
                {
                    if (window.Dispatcher.CheckAccess())
                        window?.Close();
                    else
                        window.Dispatcher.Invoke(() => window.Close(), DispatcherPriority.Send);

                    tcs.TrySetResult(viewModel.Result);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            };

            window.Closed += OnClosed;
            var modal = AttachedProperty<string, bool>.Get(window, "isModal");

            await window.Dispatcher.InvokeAsync(() =>
            {
                // ShowDialog blocks this dispatcher callback until the window closes, while Show
                // returns at once.
                if (modal)
                    window.ShowDialog();
                else
                    window.Show();
            });
            FocusToTop(window);
            result = await tcs.Task.ConfigureAwait(false);

            // Covers closing by any other route by completing with the view model's Result, then
            // detaches the handler and the CloseAction.
            void OnClosed(object sender, EventArgs e)
            {
                window.Closed -= OnClosed;
                if (!tcs.Task.IsCompleted)
                    tcs.TrySetResult(viewModel.Result);
                viewModel.CloseAction = null;
            }
        });
        return result;
    }

    /// <summary>
    /// Example: an owner 600 high with top and bottom margins of 5 gives 590; a maximized owner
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

    /// <summary>
    /// 将当前窗口设置为主窗口
    /// </summary>
    /// <param name="source">一般传入window对象自身this进行处理，</param>
    /// <param name="target">给定一个新的window</param>
    public static void SetAsMainWindow(this Window source, Window target)
    {
        // The new main window is assigned first, so closing source no longer means closing the
        // application's main window.
        Application.Current.MainWindow = target;
        source.Close();
    }

    public static void FocusToTop(this Window window)
    {
        // The handle exists only after the window's source has been created, as after Show.
        var hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        var win = new HWND(hWnd);
        // Restores and shows the window, then asks Windows to make it the foreground window.
        Win32Api.ShowWindowAsync(win, SHOW_WINDOW_CMD.SW_SHOWNORMAL);
        Win32Api.SetForegroundWindow(win);
    }

    /// <summary>
    /// 屏幕居中
    /// </summary>
    /// <param name="window"></param>
    public static void SetCenterScreen(this Window window)
    {
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        // Uses actual sizes, so the window must already be laid out; for example, a 1920-wide work
        // area and an 800-wide window give Left 560.
        window.Left = (SystemParameters.WorkArea.Width - window.ActualWidth) / 2;
        window.Top = (SystemParameters.WorkArea.Height - window.ActualHeight) / 2;
    }
}
