/*
 * Keeps a history of compress records in a LiteDB file, zipHistory.db, inside a local app data
 * folder named by the app's package. The database opens on first use and stays open; add and
 * remove run on the thread pool and turn exceptions into a plain result.
 */
using LiteDB;
using Torlavex.AppBase;
using ViewModule.Models;

namespace ViewModule.Help;

public static class LiteDBHelper
{
    private const string HistoryCollectionName = "zipHistory";

    private static ILiteCollection<SoftwareCompressRecordModel> HistoryCollection =>
        DataBase.Value.GetCollection<SoftwareCompressRecordModel>(HistoryCollectionName);

    /// <summary>
    /// With the default Lazy mode the folder and database are created once, on first access, even
    /// when several threads race.
    /// </summary>
    private static readonly Lazy<LiteDatabase> DataBase = new(() =>
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            AppManager.Current.AppInfo.Package);
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        var dbFilePath = Path.Combine(folder, "zipHistory.db");
        return new LiteDatabase(dbFilePath);
    });


    public static IEnumerable<SoftwareCompressRecordModel> GetAllHistory() => HistoryCollection.FindAll();

    public static async Task<IEnumerable<SoftwareCompressRecordModel>> AddHistoryAsync(
        SoftwareCompressRecordModel item)
    {
        return await Task.Run(() =>
        {
            try
            {
                // A record whose AppName and AppPath pair already exists is not inserted again;
                // the full list comes back either way, and also after any exception.
                if (HistoryCollection.Exists(x => x.AppName == item.AppName && x.AppPath == item.AppPath) == false)
                {
                    var id = HistoryCollection.Insert(item);
                    // Insert returns the new id, written back so the caller's item can later be
                    // passed to RemoveHistoryAsync.
                    item.Id = id.AsObjectId;
                }

                return HistoryCollection.FindAll();
            }
            catch (Exception)
            {
                return HistoryCollection.FindAll();
            }
        });
    }

    public static async Task<bool> RemoveHistoryAsync(ObjectId id)
    {
        return await Task.Run(() =>
        {
            try
            {
                // Delete yields false when no document has this id; an exception also gives false.
                return HistoryCollection.Delete(id);
            }
            catch (Exception)
            {
                return false;
            }
        });
    }
}
