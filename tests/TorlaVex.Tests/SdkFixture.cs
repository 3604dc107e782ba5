using Newtonsoft.Json;
using Torlavex.AppBase;
using Torlavex.AppBase.Data;

namespace TorlaVex.Tests;

/// <summary>
/// Tests that use the SDK stand-in's process-wide settings (store folder, roles file, test
/// environment) run one after another. Every roles file keeps the price-test role B, because the
/// shared Experiment instance keeps the first role it reads.
/// </summary>
[CollectionDefinition("Sdk")]
public class SdkCollection
{
}

public static class Sdk
{
    private static string _dir;

    /// <summary>A fresh machine: an empty store and the given roles.</summary>
    public static void NewMachine(string freeTrialRole = "A")
    {
        if (_dir != null)
            Directory.Delete(_dir, true);
        var dir = _dir = Directory.CreateTempSubdirectory("torlavex").FullName;
        DataManager.StoreFolder = Path.Combine(dir, "Store");
        ABTestManager.RolesFile = Path.Combine(dir, "roles.json");
        File.WriteAllText(ABTestManager.RolesFile, JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            ["FreeTrial"] = freeTrialRole,
            ["PriceTest20260710"] = "B"
        }));
    }

    /// <summary>Marks the machine as first started the given number of days ago.</summary>
    public static void InstalledDaysAgo(int days) =>
        Store.Set(AppManager.FirstInstallKey, DateTimeOffset.Now.AddDays(-days).ToUnixTimeMilliseconds());

    public static DataStore Store => AppManager.Current.DataManager.LocalStore;
}
