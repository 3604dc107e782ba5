// Stand-in for Prism's Prism.Ioc.IContainerProvider (Prism.Core): resolving from the container.
namespace Prism.Ioc;

public interface IContainerProvider
{
    /// <summary>Registered service; an unregistered concrete class is built with its constructor's dependencies.</summary>
    T Resolve<T>();

    /// <summary>The service registered under this name.</summary>
    T Resolve<T>(string name);
}
