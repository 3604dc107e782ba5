using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Common.Utils;

/// <summary>
/// Values attached to an element under a key, kept as long as the element lives. Unlike a
/// DependencyProperty they can be read from any thread.
/// </summary>
public static class AttachedProperty<TKey, TValue>
{
    private static readonly ConditionalWeakTable<DependencyObject, ConcurrentDictionary<TKey, TValue>> Values = new();

    public static void Set(DependencyObject element, TKey key, TValue value)
        => Values.GetOrCreateValue(element)[key] = value;

    /// <summary>The value stored under the key, or the type's default when none was set.</summary>
    public static TValue Get(DependencyObject element, TKey key)
        => Values.TryGetValue(element, out var values) && values.TryGetValue(key, out var value) ? value : default;
}
