/*
 * Backs the decompress dialog. PreviewItemsAsync loads the listing of the first selected archive
 * through SevenZip.TryLoadArchiveItems, which uses InputPassword, ValidateResult and LoadedFail as
 * callbacks for password prompts and failures. ArchiveFile is created on that first preview and
 * reused by ItemClickAsync. ItemClickAsync moves between folders by refilling ArchiveItems, or,
 * for a file, extracts that one entry to the temp folder and opens it, provided the user is logged
 * in and VIP. Operate extracts everything to TargetFolder through OperationUtil.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Common.Enums;
using Common.Utils;
using HandyControl.Controls;
using HandyControl.Data;
using Languages;
using Prism.Ioc;
using VipUnit.Card;
using VipUnit.Extensions;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;
using ViewModule.Views;
using VipUnit.Utils;

namespace ViewModule.ViewModels;

public partial class DecompressViewModel : OperationBaseViewModel
{
    private readonly IDecompressor<DeCompressionOptions> _decompressor = ContainerLocator.Container.Resolve<IDecompressor<DeCompressionOptions>>();

    /// <summary>
    /// Stays null until the first preview; ItemClickAsync relies on it having been set by then.
    /// </summary>
    public ArchiveFile? ArchiveFile { get; set; }
    /// <summary>
    /// Holds only the entries of the folder currently shown, not the whole archive tree.
    /// </summary>
    public ObservableCollection<ArchiveItem> ArchiveItems { get; } = [];

    private bool _isPreviewLoading;

    /// <summary>
    /// 加载预览
    /// </summary>
    public bool IsPreviewLoading
    {
        get => _isPreviewLoading;
        set => SetProperty(ref _isPreviewLoading, value);
    }

    private bool _showDetail;

    public bool ShowDetail
    {
        get => _showDetail;
        set => SetProperty(ref _showDetail, value);
    }
    [RelayCommand]
    private async Task PreviewItemsAsync(bool? status)
    {
        // A false toggle only hides the panel and keeps the items already loaded.
        ShowDetail = status!.Value;
        if (status is false)
            return;
        IsPreviewLoading = true;
        // Reloads only when nothing has been loaded or the visible list is empty; otherwise the
        // existing listing is reused.
        if (null == ArchiveFile || ArchiveItems?.Count == 0)
        {
            // Clear any existing items
            ArchiveItems?.Clear();
            // Only the first selected file is previewed.
            ArchiveFile = new ArchiveFile
            {
                FilePath = FileNames?.FirstOrDefault()
            };

            var result = await SevenZip.TryLoadArchiveItems(ArchiveFile, InputPassword,
                ValidateResult, LoadedFail);
            if (result)
            {
                ArchiveItems?.Clear();
                foreach (var item in ArchiveFile.ArchiveItems ?? [])
                {
                    ArchiveItems?.Add(item);
                }
            }
        }

        // Reached whether or not loading succeeded, so the spinner always stops unless an
        // exception is thrown.
        IsPreviewLoading = false;
    }

    private void ValidateResult(PasswordValidateType type)
    {
        switch (type)
        {
            // Only the Error result produces a message; all other validation results are ignored.
            case PasswordValidateType.Error:
                Growl.Warning(new GrowlInfo
                {
                    WaitTime = 2,
                    Message = Language.Instance.GetResourceValue("DvPwdError"),
                    Token = "ZipView",
                    FlowDirection = FlowDirection.LeftToRight
                });
                break;
        }
    }

    private async ValueTask<string> InputPassword(int attempts)
    {
        var secret = await WinTypeDialog.ShowDialog<PasswordView, PasswordViewModel>(null,
                Application.Current.MainWindow, new DialogInfo
                {
                    AdaptiveToOwner = true,
                    IsDragElement = true,
                },
                s => s.IsVerification = false)
            .GetResultAsync<string>();
        // An empty or cancelled answer hides the detail panel.
        ShowDetail = !string.IsNullOrEmpty(secret);
        return secret;
    }

    /// <summary>
    /// Uses the Decompress growl token, unlike the ZipView token used elsewhere in this dialog.
    /// </summary>
    private void LoadedFail(string error)
    {
        Growl.Error(new GrowlInfo
        {
            WaitTime = 2,
            Message = error,
            Token = "Decompress",
            FlowDirection = FlowDirection.LeftToRight
        });
    }

    [RelayCommand]
    private async Task ItemClickAsync(ArchiveItem item)
    {
        if (null == item)
            return;

        if (item.IsFolder)
        {
            // A back item shows the root list when the folder two levels up
            // (ParentDirItem.ParentDirItem) is null, and otherwise shows that folder's
            // SubArchiveItems; an ordinary folder shows its own SubArchiveItems.
            var items = item.IsBackItem
                ? item.ParentDirItem?.ParentDirItem is null
                    ? ArchiveFile!.ArchiveItems
                    : item.ParentDirItem?.ParentDirItem?.SubArchiveItems
                : item?.SubArchiveItems;
            //清空之前的数据
            ArchiveItems?.Clear();

            ArchiveItems?.AddRange(items);
        }
        else
        {
            if (!Torlavex.AppBase.AppManager.Current.Account.IsLogin ||
                !Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
            {
                Application.Current.MainWindow?.FocusToTop();
                VipUtil.OpenVip("解压文件预览-双击预览");
                return;
            }

            // Loads the archive's password if it has not been loaded yet.
            if (ArchiveFile?.PasswordLoaded == false)
                await OperationUtil.TryGetArchivePassword(ArchiveFile);

            // A trailing separator is added so the prefix check cannot match a sibling folder such
            // as Temp2 when the temp folder is Temp.
            var tempFolder = Path.GetFullPath(Path.GetTempPath());
            if (!tempFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                tempFolder += Path.DirectorySeparatorChar;
            var filePath = Path.GetFullPath(Path.Combine(tempFolder, item?.Path!));
            // An entry path such as ..\x resolves outside the temp folder, so the click is
            // ignored.
            if (!filePath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase))
                return;

            // The entry's own path is used as the only include filter, so just that file is
            // extracted under the temp folder and ends up at filePath.
            await ArchiveFile.TryDecompress(Path.GetTempPath(), includeFilters: [item.Path]);

            // Opens the extracted file through Explorer.
            Process.Start("explorer.exe", filePath);
        }
    }

    public override async Task Operate()
    {
        //执行解压操作
        await OperationUtil.DeCompressAsync(FileNames, TargetFolder, OperationMode.UnzipNow, null,
            Error, null, "ZipView");
        // Closes the dialog once the extraction call returns without throwing.
        CloseAction?.Invoke();
    }

    private void Error(string error)
    {
        Growl.Warning(new GrowlInfo
        {
            Message = error,
            WaitTime = 3,
            ShowCloseButton = true,
            ShowDateTime = false,
            Token = "ZipView"
        });
    }
}
