// Stand-in for Prism's region manager service (Prism.Wpf RegionManager as IRegionManager): navigation by view name.
using System.Windows;
using Prism.Ioc;

namespace Prism.Regions;

internal sealed class RegionNavigator(ContainerExtension container) : IRegionManager
{
    public void RequestNavigate(string regionName, string source)
    {
        if (!container.TryGetNavigation(source, out var target))
            throw new InvalidOperationException($"No view is registered for navigation as '{source}'.");
        // As in Prism, navigating to a region that does not exist (yet) does nothing.
        var region = RegionManager.Find(regionName);
        if (region == null) return;
        var view = (FrameworkElement)container.Resolve(target.View);
        view.DataContext = container.Resolve(target.ViewModel);
        region.Content = view;
    }
}
