using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Common.Const;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using Prism.Mvvm;
using TorlaVexZip.FileExplorer.Model;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.Help;
using ViewModule.Utils;

namespace ViewModule.ViewModels;

/// <summary>
/// The file manager: browses one folder at a time, opens, renames and previews its entries, and
/// compresses or decompresses the selection through OperationUtil.
/// </summary>
public partial class FileManagerViewModel : BindableBase
{
    /// <summary>
    /// Text files are previewed up to this many characters.
    /// </summary>
    private const int PreviewLength = 8192;

    private string _currentPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    private ObservableCollection<FileModel> _selectedItems = [];
    private string? _previewPath;
    private string? _previewText;

    public ObservableCollection<FileModel> Items { get; } = [];

    /// <summary>
    /// The folder listed; the path bar edits it and Refresh lists what it names.
    /// </summary>
    public string CurrentPath
    {
        get => _currentPath;
        set => SetProperty(ref _currentPath, value);
    }

    public ObservableCollection<FileModel> SelectedItems
    {
        get => _selectedItems;
        set => SetProperty(ref _selectedItems, value);
    }

    /// <summary>
    /// The single selected file, which PreviewTemplateSelector shows as an image or text.
    /// </summary>
    public string? PreviewPath
    {
        get => _previewPath;
        set => SetProperty(ref _previewPath, value);
    }

    public string? PreviewText
    {
        get => _previewText;
        set => SetProperty(ref _previewText, value);
    }

    [RelayCommand]
    private void Loaded() => LoadFolder(CurrentPath);

    [RelayCommand]
    private void Refresh() => LoadFolder(CurrentPath);

    [RelayCommand]
    private void Up()
    {
        var parent = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(CurrentPath));
        if (!string.IsNullOrEmpty(parent))
            LoadFolder(parent);
    }

    /// <summary>
    /// A folder is entered; a file is opened with the program Windows associates with it.
    /// </summary>
    [RelayCommand]
    private void Open(FileModel item)
    {
        if (item.IsDirectory)
            LoadFolder(item.FullPath);
        else
            Process.Start(new ProcessStartInfo(item.FullPath) { UseShellExecute = true });
    }

    [RelayCommand]
    private void SelectionChanged(IList items)
    {
        SelectedItems = new ObservableCollection<FileModel>(items.Cast<FileModel>());
        var file = SelectedItems.Count == 1 && !SelectedItems[0].IsDirectory ? SelectedItems[0].FullPath : null;
        // The text is in place before the path changes, when the preview template is chosen.
        PreviewText = file != null && FileTypeHelper.IsTextFile(file) ? ReadHead(file) : null;
        PreviewPath = file;
    }

    /// <summary>
    /// Runs once the edited Name has been written into the item: renames the entry on disk to it,
    /// then lists the folder again, so a refused name shows the entry as it still is.
    /// </summary>
    [RelayCommand]
    private void Rename(FileModel item)
    {
        var folder = Path.GetDirectoryName(item.FullPath)!;
        if (item.Name == Path.GetFileName(item.FullPath)) return;
        if (string.IsNullOrWhiteSpace(item.Name) || item.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            Warning($"“{item.Name}”不是有效的名称");
        else
            try
            {
                var target = Path.Combine(folder, item.Name);
                if (item.IsDirectory)
                    Directory.Move(item.FullPath, target);
                else
                    File.Move(item.FullPath, target);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Warning(e.Message);
            }

        LoadFolder(folder);
    }

    [RelayCommand]
    private async Task CompressAsync()
    {
        if (SelectedItems.Count == 0) return;
        await OperationUtil.CompressAsync(SelectedItems.Select(p => p.FullPath).ToArray(), CurrentPath,
            error: Warning, mode: OperationMode.ModuleCompress, vipSource: "文件管理-压缩");
        LoadFolder(CurrentPath);
    }

    /// <summary>
    /// Each selected archive is extracted into a folder named after it, beside it.
    /// </summary>
    [RelayCommand]
    private async Task DecompressAsync()
    {
        var archives = SelectedItems
            .Where(p => !p.IsDirectory && Format.SupportDecompressFormat.Contains(Path.GetExtension(p.FullPath).ToLower()))
            .Select(p => p.FullPath).ToArray();
        if (archives.Length == 0) return;
        await OperationUtil.DeCompressAsync(archives, mode: OperationMode.ModuleDeCompressTo, error: Warning,
            token: "FileManagerView", vipSource: "文件管理-解压");
        LoadFolder(CurrentPath);
    }

    /// <summary>
    /// Lists the folder's subfolders, then its files, each by name. A folder that cannot be read
    /// leaves the listing as it was.
    /// </summary>
    private void LoadFolder(string folder)
    {
        try
        {
            var info = new DirectoryInfo(folder);
            var entries = info.EnumerateDirectories().OrderBy(p => p.Name)
                .Select(p => new FileModel { Name = p.Name, FullPath = p.FullName, IsDirectory = true, LastWriteTime = p.LastWriteTime })
                .Concat(info.EnumerateFiles().OrderBy(p => p.Name)
                    .Select(p => new FileModel { Name = p.Name, FullPath = p.FullName, Size = p.Length, LastWriteTime = p.LastWriteTime }))
                .ToList();
            Items.Clear();
            Items.AddRange(entries);
            CurrentPath = info.FullName;
            SelectionChanged(Array.Empty<FileModel>());
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            Warning(e.Message);
        }
    }

    private static string? ReadHead(string file)
    {
        try
        {
            using var reader = new StreamReader(file);
            var buffer = new char[PreviewLength];
            return new string(buffer, 0, reader.ReadBlock(buffer, 0, buffer.Length));
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    private static void Warning(string message) => Growl.Warning(new GrowlInfo
    {
        Message = message,
        WaitTime = 3,
        ShowCloseButton = true,
        Token = "FileManagerView"
    });
}
