// Stand-in for HandyControl's HandyControl.Controls.WindowAttach: IsDragElement lets the element drag its window.
using System.Windows;
using System.Windows.Input;

namespace HandyControl.Controls;

public static class WindowAttach
{
    public static readonly DependencyProperty IsDragElementProperty = DependencyProperty.RegisterAttached(
        "IsDragElement", typeof(bool), typeof(WindowAttach), new PropertyMetadata(false, OnIsDragElementChanged));

    public static bool GetIsDragElement(DependencyObject obj) => (bool)obj.GetValue(IsDragElementProperty);

    public static void SetIsDragElement(DependencyObject obj, bool value) => obj.SetValue(IsDragElementProperty, value);

    private static void OnIsDragElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element) return;
        element.MouseLeftButtonDown -= DragWindow;
        if ((bool)e.NewValue) element.MouseLeftButtonDown += DragWindow;
    }

    private static void DragWindow(object sender, MouseButtonEventArgs e)
    {
        if (e.ButtonState == MouseButtonState.Pressed)
            Window.GetWindow((DependencyObject)sender)?.DragMove();
    }
}
