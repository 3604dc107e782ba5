// Stand-in for HandyControl's HandyControl.Controls.Dialog: shows a view over the element registered with a token
// (attached property Dialog.Token), on a dimmed layer in that element's adorner layer.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using HandyControl.Tools;

namespace HandyControl.Controls;

public class Dialog : ContentControl
{
    private static readonly TokenRegistry<UIElement> Hosts = new();

    public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
        "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null, Hosts.Register));

    public static string GetToken(DependencyObject obj) => (string)obj.GetValue(TokenProperty);

    public static void SetToken(DependencyObject obj, string value) => obj.SetValue(TokenProperty, value);

    private Action _close;

    public Dialog()
    {
        var mask = new FrameworkElementFactory(typeof(Border));
        mask.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        mask.AppendChild(presenter);
        Template = new ControlTemplate(typeof(Dialog)) { VisualTree = mask };
    }

    /// <summary>Shows a new T over the element registered with <paramref name="token"/>; without one, over the active window.</summary>
    public static Dialog Show<T>(string token) where T : new()
    {
        var host = Hosts.Find(token)
                   ?? (Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow)?.Content as UIElement;
        var layer = host == null ? null : AdornerLayer.GetAdornerLayer(host);
        var dialog = new Dialog { Content = new T() };
        if (layer != null)
            dialog.Open(host, layer);
        // A host whose window is not shown yet has no adorner layer: the dialog opens once the host is loaded.
        else if (host is FrameworkElement { IsLoaded: false } element)
        {
            void OnLoaded(object sender, RoutedEventArgs e)
            {
                element.Loaded -= OnLoaded;
                dialog.Open(host, AdornerLayer.GetAdornerLayer(host));
            }
            element.Loaded += OnLoaded;
            dialog._close = () => element.Loaded -= OnLoaded;
        }
        else throw new InvalidOperationException($"No element to show the dialog over for token '{token}'.");
        return dialog;
    }

    private void Open(UIElement host, AdornerLayer layer)
    {
        var adorner = new DialogAdorner(host, this);
        layer.Add(adorner);
        _close = () => layer.Remove(adorner);
    }

    internal void Close()
    {
        _close?.Invoke();
        _close = null;
    }

    // Covers the host element and lays the dialog out at the host's size.
    private sealed class DialogAdorner : Adorner
    {
        private readonly Dialog _dialog;

        public DialogAdorner(UIElement host, Dialog dialog) : base(host)
        {
            _dialog = dialog;
            AddVisualChild(dialog);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _dialog;

        protected override Size MeasureOverride(Size constraint)
        {
            _dialog.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _dialog.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
