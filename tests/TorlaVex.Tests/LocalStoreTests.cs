/*
 * These tests check LocalStore against a temp folder that is deleted after each test. The store
 * keeps one file per key, named exactly the key with no extension. Expired or unreadable entries
 * read as the given default. Exists deletes an entry that has expired. GetOrCreate with an
 * operation applies the operation to the value and writes the result back.
 */
using TorlaVex.Stores;

namespace TorlaVex.Tests;

public class LocalStoreTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("localstore").FullName;
    private readonly LocalStore _store;

    public LocalStoreTests() => _store = new LocalStore(_dir);

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void SetThenGetReturnsTheValueAndGetOrCreateKeepsIt()
    {
        var when = new DateTime(2024, 5, 6, 7, 8, 9);
        _store.Set("Setting", new List<string> { "zip", "压缩" });
        _store.Set("When", when);

        Assert.Equal(["zip", "压缩"], _store.Get<List<string>>("Setting"));
        Assert.Equal(when, _store.GetOrCreate("When", () => DateTime.MinValue));
    }

    [Fact]
    public void ExpiredEntryReadsTheDefaultAndExistsDeletesIt()
    {
        // A negative lifetime makes the entry expired as soon as it is written.
        _store.Set("Coupon", 5, TimeSpan.FromMilliseconds(-1));

        Assert.Equal(7, _store.Get("Coupon", 7));
        // Reading an expired entry gives the default but leaves its file on disk.
        Assert.True(File.Exists(Path.Combine(_dir, "Coupon")));
        Assert.False(_store.Exists("Coupon"));
        Assert.False(File.Exists(Path.Combine(_dir, "Coupon")));
        // After Exists has deleted the file, GetOrCreate stores and returns the newly created 9.
        Assert.Equal(9, _store.GetOrCreate("Coupon", () => 9));
    }

    [Theory]
    [InlineData("not base64 !")]
    [InlineData("bm90IGpzb24=")] // base64 of "not json"
    public void UnreadableFileReadsTheDefault(string content)
    {
        File.WriteAllText(Path.Combine(_dir, "Broken"), content);

        Assert.Equal(3, _store.Get("Broken", 3));
        Assert.False(_store.Exists("Broken"));
    }

    [Fact]
    public void GetOrCreateWithOperationRewritesTheEntry()
    {
        _store.Set("Counts", new List<int> { 1 }, TimeSpan.FromHours(1));

        // "Counts" exists, so the operation adds 2 to the stored [1]. "New" is missing, so the
        // operation adds 6 to the created [5]. Both results are then written back.
        var counts = _store.GetOrCreate("Counts", () => new List<int>(), c => c.Add(2));
        var created = _store.GetOrCreate("New", () => new List<int> { 5 }, c => c.Add(6));

        Assert.Equal([1, 2], counts);
        Assert.Equal([1, 2], _store.Get<List<int>>("Counts"));
        Assert.Equal([5, 6], _store.Get<List<int>>("New"));
    }
}
