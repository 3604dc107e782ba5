using System.Runtime.CompilerServices;
using Prism.Ioc;
using Torlavex.AppBase.Data;
using WinUnzip;

/// <summary>
/// Runs once when the test assembly loads: the program's stores go to a temp folder, and the
/// container is the one the program builds.
/// </summary>
public static class TestSetup
{
    public static ContainerExtension Container { get; private set; }

    [ModuleInitializer]
    internal static void Init()
    {
        var dir = Directory.CreateTempSubdirectory("WinUnzip.Tests").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));
        DataManager.StoreFolder = Path.Combine(dir, "Store");
        Container = Bootstrapper.CreateContainer();
    }
}
