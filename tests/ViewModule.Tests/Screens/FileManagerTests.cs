/*
 * Drives FileManagerViewModel against a real temporary folder. Browse builds the folder, sets
 * CurrentPath and runs RefreshCommand, and each test then executes commands and checks Items,
 * CurrentPath and the disk.
 */
using TorlaVexZip.FileExplorer.Model;
using ViewModule.ViewModels;

public class FileManagerTests
{
    /// <summary>A folder holding subfolders b and a, and files z.txt (5 bytes) and c.png.</summary>
    private static (FileManagerViewModel Vm, string Dir) Browse()
    {
        var dir = TestSetup.NewDir("manager");
        Directory.CreateDirectory(Path.Combine(dir, "b"));
        Directory.CreateDirectory(Path.Combine(dir, "a"));
        File.WriteAllText(Path.Combine(dir, "z.txt"), "hello");
        File.WriteAllBytes(Path.Combine(dir, "c.png"), [1, 2]);
        // Items are filled by running RefreshCommand after CurrentPath has been set.
        var vm = new FileManagerViewModel { CurrentPath = dir };
        vm.RefreshCommand.Execute(null);
        return (vm, dir);
    }

    [Fact]
    public void Folder_ListsFoldersThenFiles_EntersAFolderAndGoesBackUp()
    {
        var (vm, dir) = Browse();

        // Folder b was created before a, yet the list shows folders first and then files, each
        // group sorted by name.
        Assert.Equal(["a", "b", "c.png", "z.txt"], vm.Items.Select(p => p.Name));
        Assert.Equal([true, true, false, false], vm.Items.Select(p => p.IsDirectory));
        // Size is the file length in bytes: "hello" is 5.
        Assert.Equal(5, vm.Items[3].Size);
        Assert.Equal(Path.Combine(dir, "z.txt"), vm.Items[3].FullPath);

        vm.OpenCommand.Execute(vm.Items[0]);
        Assert.Equal(Path.Combine(dir, "a"), vm.CurrentPath);
        // Folder a is empty, so Items becomes empty after entering it.
        Assert.Empty(vm.Items);

        vm.UpCommand.Execute(null);
        Assert.Equal(dir, vm.CurrentPath);
        Assert.Equal(4, vm.Items.Count);
    }

    [Theory]
    [InlineData("a", "renamed")]
    [InlineData("z.txt", "renamed.txt")]
    public void Rename_MovesTheEntryOnDiskAndListsItUnderItsNewName(string name, string newName)
    {
        var (vm, dir) = Browse();
        var item = vm.Items.Single(p => p.Name == name);

        // The new name is set on the item first, and RenameCommand then applies it to the entry on
        // disk, for folders and files alike.
        item.Name = newName;
        vm.RenameCommand.Execute(item);

        Assert.False(Path.Exists(Path.Combine(dir, name)));
        Assert.True(Path.Exists(Path.Combine(dir, newName)));
        Assert.Contains(vm.Items, p => p.Name == newName && p.FullPath == Path.Combine(dir, newName));
    }

    /// <summary>
    /// Only a single selected file is previewed: z.txt also gets its text, c.png gets only its
    /// path, and a folder or two files produce no preview.
    /// </summary>
    [Theory]
    [InlineData(new[] { "z.txt" }, "z.txt", "hello")]
    [InlineData(new[] { "c.png" }, "c.png", null)]
    [InlineData(new[] { "a" }, null, null)]
    [InlineData(new[] { "c.png", "z.txt" }, null, null)]
    public void Selection_PreviewsOnlyASingleFile_TextWithItsContent(string[] selected, string? previewName, string? previewText)
    {
        var (vm, dir) = Browse();

        // SelectedItems must hold the full count even when no preview is shown.
        vm.SelectionChangedCommand.Execute(vm.Items.Where(p => selected.Contains(p.Name)).ToList());

        Assert.Equal(selected.Length, vm.SelectedItems.Count);
        Assert.Equal(previewName == null ? null : Path.Combine(dir, previewName), vm.PreviewPath);
        Assert.Equal(previewText, vm.PreviewText);
    }
}
