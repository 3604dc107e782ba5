// Stand-in for HandyControl's HandyControl.Controls.Growl: short messages shown in the panel registered with
// attached property Growl.Token (matching GrowlInfo.Token), closing by themselves after GrowlInfo.WaitTime seconds.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using HandyControl.Data;
using HandyControl.Tools;

namespace HandyControl.Controls;

public static class Growl
{
    private static readonly TokenRegistry<Panel> Panels = new();

    public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
        "Token", typeof(string), typeof(Growl), new PropertyMetadata(null, Panels.Register));

    public static string GetToken(DependencyObject obj) => (string)obj.GetValue(TokenProperty);

    public static void SetToken(DependencyObject obj, string value) => obj.SetValue(TokenProperty, value);

    public static void Success(GrowlInfo info) => Show(info, Color.FromRgb(0x2D, 0xB8, 0x4D));

    public static void Info(GrowlInfo info) => Show(info, Color.FromRgb(0x32, 0x6C, 0xF3));

    public static void Warning(GrowlInfo info) => Show(info, Color.FromRgb(0xE9, 0xAF, 0x20));

    public static void Error(GrowlInfo info) => Show(info, Color.FromRgb(0xDB, 0x33, 0x40));

    // A message without a known token goes to the panel registered last.
    private static void Show(GrowlInfo info, Color color) => Application.Current?.Dispatcher.Invoke(() =>
    {
        var panel = Panels.Find(info.Token) ?? Panels.Last;
        if (panel == null) return;

        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        if (info.ShowDateTime)
            text.Children.Add(new TextBlock { Text = DateTime.Now.ToString("HH:mm:ss"), FontSize = 11, Foreground = Brushes.White });
        text.Children.Add(new TextBlock { Text = info.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White });
        var content = new DockPanel();
        var message = new Border
        {
            Background = new SolidColorBrush(color), CornerRadius = new CornerRadius(4), Padding = new Thickness(12, 8, 8, 8),
            Margin = new Thickness(0, 0, 0, 8), MaxWidth = 320, FlowDirection = info.FlowDirection, Child = content
        };
        var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Math.Max(info.WaitTime, 1)) };
        void Close()
        {
            timer.Stop();
            panel.Children.Remove(message);
        }
        timer.Tick += (_, _) => Close();
        if (info.ShowCloseButton)
        {
            var close = new Button { Content = "×", Foreground = Brushes.White, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(8, 0, 0, 0) };
            close.Click += (_, _) => Close();
            DockPanel.SetDock(close, Dock.Right);
            content.Children.Add(close);
        }
        content.Children.Add(text);
        panel.Children.Insert(0, message);
        timer.Start();
    });
}
