using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using Prism.Mvvm;
using ViewModule.Extensions;
using ViewModule.Help;
using ViewModule.Models;
using ViewModule.Utils;

namespace ViewModule.ViewModels;

/// <summary>
/// Software compression: lists the installed programs, NTFS-compresses the chosen program folders
/// (compact.exe) and keeps each compression in the LiteDB history, from which it can be undone.
/// </summary>
public partial class SoftCompressViewModel : BindableBase
{
    private bool _isLoading;

    public ObservableCollection<SoftwareInfo> Softwares { get; } = [];

    public ObservableCollection<SoftwareCompressRecordModel> Histories { get; } = [];

    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }

    [RelayCommand]
    private async Task LoadedAsync()
    {
        Histories.Clear();
        Histories.AddRange(LiteDBHelper.GetAllHistory());

        IsLoading = true;
        // The enumeration measures every program folder, so it runs off the UI thread and the
        // list is filled back on it.
        var softwares = await Task.Run(() => SoftwareEnumerator.GetInstalledSoftware().ToList());
        Softwares.Clear();
        Softwares.AddRange(softwares);
        IsLoading = false;
    }

    /// <summary>
    /// Compresses every ticked program that is not compressed yet and records it in the history.
    /// </summary>
    [RelayCommand]
    private async Task CompressAsync()
    {
        foreach (var software in Softwares.Where(p => p.IsSelect && !p.IsCompressed).ToList())
        {
            if (!await Task.Run(() => NTFSCompressionHelper.Compress(software.InstallPath)))
            {
                Warning($"{software.DisplayName} 压缩失败");
                continue;
            }

            software.IsSelect = false;
            software.IsCompressed = true;
            software.OccupiedDiskSize =
                await Task.Run(() => SoftwareEnumerator.GetFolderActualDiskUsage(software.InstallPath));

            var histories = await LiteDBHelper.AddHistoryAsync(new SoftwareCompressRecordModel
            {
                AppName = software.DisplayName,
                AppPath = software.InstallPath,
                AppIcon = software.IconPath,
                DateTime = DateTime.Now
            });
            Histories.Clear();
            Histories.AddRange(histories);
        }
    }

    /// <summary>
    /// Removes the NTFS compression of a recorded program folder and drops the record.
    /// </summary>
    [RelayCommand]
    private async Task UndoAsync(SoftwareCompressRecordModel record)
    {
        record.IsProcessing = true;
        var done = await Task.Run(() => NTFSCompressionHelper.Uncompress(record.AppPath));
        record.IsProcessing = false;
        if (!done)
        {
            Warning($"{record.AppName} 解除压缩失败");
            return;
        }

        await LiteDBHelper.RemoveHistoryAsync(record.Id);
        Histories.Remove(record);

        // As SoftwareEnumerator does, only a compressed folder carries a disk usage.
        var software = Softwares.FirstOrDefault(p => p.InstallPath == record.AppPath);
        if (software == null) return;
        software.IsCompressed = false;
        software.OccupiedDiskSize = 0;
    }

    private static void Warning(string message) => Growl.Warning(new GrowlInfo
    {
        Message = message,
        WaitTime = 3,
        ShowCloseButton = true,
        Token = "SoftCompressView"
    });
}
