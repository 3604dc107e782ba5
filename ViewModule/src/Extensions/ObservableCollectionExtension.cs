using System.Collections.ObjectModel;

namespace ViewModule.Extensions;

public static class ObservableCollectionExtension
{
    /// <summary>
    /// Adds the items one by one, so each raises its own change notification; null adds nothing.
    /// </summary>
    public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items ?? [])
            collection.Add(item);
    }
}
