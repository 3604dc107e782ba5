// Stand-in for Prism's Prism.Ioc.ContainerLocator (Prism.Core): the application's one container.
namespace Prism.Ioc;

public static class ContainerLocator
{
    /// <summary>The container handed to SetContainerExtension; null before that.</summary>
    public static IContainerProvider Container { get; private set; }

    public static void SetContainerExtension(ContainerExtension container) => Container = container;
}
