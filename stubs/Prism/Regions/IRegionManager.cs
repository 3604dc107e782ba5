// Stand-in for Prism's Prism.Regions.IRegionManager (Prism.Wpf): navigation of named regions.
namespace Prism.Regions;

public interface IRegionManager
{
    /// <summary>Shows a new view registered for navigation under <paramref name="source"/>, with its view model
    /// from the container as DataContext, in the ContentControl marked RegionManager.RegionName = regionName.</summary>
    void RequestNavigate(string regionName, string source);
}
