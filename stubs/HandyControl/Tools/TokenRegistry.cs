// Part of the stand-in for HandyControl: remembers the latest element registered under each token
// (the Dialog.Token and Growl.Token attached properties).
using System.Windows;

namespace HandyControl.Tools;

internal sealed class TokenRegistry<T> where T : class
{
    private readonly Dictionary<string, WeakReference<T>> _items = new();
    private WeakReference<T> _last;

    public void Register(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is T item && e.NewValue is string token)
            _items[token] = _last = new WeakReference<T>(item);
    }

    public T Find(string token) => token != null && _items.TryGetValue(token, out var reference) && reference.TryGetTarget(out var item) ? item : null;

    public T Last => _last != null && _last.TryGetTarget(out var item) ? item : null;
}
