// Stand-in for the maker's SDK data manager (AppManager.DataManager.LocalStore): a persistent store with
// one JSON file per key in a local folder.
using Newtonsoft.Json;

namespace Torlavex.AppBase.Data;

public class DataManager
{
    /// <summary>Setting: the store's folder; by default %LocalAppData%/Torlavex/Store.</summary>
    public static string StoreFolder { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torlavex", "Store");

    public DataStore LocalStore { get; } = new();
}

public class DataStore
{
    private static readonly object FileLock = new();

    /// <summary>The stored value, or the created one, which is stored.</summary>
    public T GetOrCreate<T>(string key, Func<T> create)
    {
        lock (FileLock)
        {
            var path = PathOf(key);
            if (File.Exists(path))
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            var value = create();
            Set(key, value);
            return value;
        }
    }

    public void Set<T>(string key, T value)
    {
        lock (FileLock)
        {
            Directory.CreateDirectory(DataManager.StoreFolder);
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(value));
        }
    }

    private static string PathOf(string key) => Path.Combine(DataManager.StoreFolder, key + ".json");
}
