// Stand-in for Prism's Prism.Regions.RegionManager (Prism.Wpf): the RegionName attached property that marks a
// ContentControl as a navigation region (XAML: prism:RegionManager.RegionName="MainRegion").
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions;

public static class RegionManager
{
    // The latest ContentControl marked with each name, so regions of windows created later take over.
    private static readonly Dictionary<string, WeakReference<ContentControl>> Regions = new();

    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ContentControl region && e.NewValue is string name)
            Regions[name] = new WeakReference<ContentControl>(region);
    }

    internal static ContentControl Find(string name) =>
        Regions.TryGetValue(name, out var reference) && reference.TryGetTarget(out var region) ? region : null;
}
