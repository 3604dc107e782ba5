/*
 * Home page view model that adds nothing to ZipViewModel and passes both dependencies to its base.
 */
using System.Net.Http;
using Prism.Regions;

namespace ViewModule.ViewModels;

public class ColorfulHomePageViewModel : ZipViewModel
{
    public ColorfulHomePageViewModel(IRegionManager regionManager, IHttpClientFactory factory) : base(regionManager, factory)
    {
    }
}
