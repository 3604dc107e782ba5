/*
 * Shows the entries of one archive file as a browsable list and lets the user reparse it under
 * another code page, open a single entry or extract the whole archive. FilePath and CloseAction
 * must be set before LoadedAsync runs, since every load builds a fresh ArchiveFile from FilePath
 * and closing goes through CloseAction. ArchiveFile holds the parsed tree, and ArchiveItems is the
 * flat list the view shows for the current folder. IsLoading starts true and is cleared once a
 * load or extraction ends.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Models;
using HandyControl.Tools.Extension;
using PluginCommon.Extensions;
using RpcCommon.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VipUnit.Extensions;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;
using VipUnit.Utils;
using VipUnit.ViewModels;
using Windows.Win32;

namespace ViewModule.ViewModels
{
    public partial class FilePreviewerViewModel : Prism.Mvvm.BindableBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        private ArchiveLanguage _selectedLanguage;
        public ArchiveLanguage SelectedLanguage
        {
            get => _selectedLanguage;
            set => SetProperty(ref _selectedLanguage, value);
        }

        private bool _isLoading = true;

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private ArchiveFile _archiveFile;

        public ArchiveFile ArchiveFile
        {
            get => _archiveFile;
            set => SetProperty(ref _archiveFile, value);
        }

        public string FilePath { get; set; }

        public ObservableCollection<ArchiveItem> ArchiveItems { get; } = new ObservableCollection<ArchiveItem>();

        [RelayCommand]
        private async Task LoadedAsync()
        {
            SelectedLanguage = SettingUtil.GetLanguage();
            ArchiveFile = new ArchiveFile
            {
                FilePath = FilePath,
                CodePage = SelectedLanguage?.Code
            };

            // On failure the callback closes the dialog, but the list below is still filled from
            // whatever AllFileItems holds.
            await OperationUtil.TryLoadArchiveItemsAsync(ArchiveFile, b =>
            {
                if (!b)
                    CloseAction?.Invoke();
            },"FilePreviewerView");

            ArchiveItems?.Clear();
            ArchiveFile.AllFileItems?.ForEach(p => { ArchiveItems?.Add(p); });
            IsLoading = false;
        }

        [RelayCommand]
        private async Task SwitchCodePageAsync()
        {
            // Brings the desktop window forward before the reload starts.
            Win32Api.SwitchToThisWindow(Win32Api.GetDesktopWindow(), true);
            IsLoading = true;
            ArchiveItems?.Clear();
            SettingUtil.SaveLanguage(SelectedLanguage);
            ArchiveFile = new ArchiveFile
            {
                FilePath = FilePath,
                CodePage = SelectedLanguage?.Code
            };
            // A new ArchiveFile is parsed so no entries from the old code page remain, and the
            // null callback means a failure here does not close the dialog.
            var isSuccess = await OperationUtil.TryLoadArchiveItemsAsync(ArchiveFile, null,"FilePreviewerView");

            // A failed reload leaves the list empty but still ends the loading state.
            if (isSuccess) ArchiveFile.AllFileItems?.ForEach(p => { ArchiveItems?.Add(p); });
            IsLoading = false;
        }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }

        [RelayCommand]
        private async Task SwitchDirectoryAsync(ArchiveItem item)
        {
            if (null == item)
                return;

            if (item.IsFolder)
            {
                // A back item returns to the folder above its own: in A/B, the back item's parent
                // is B and B's parent is A, so A's children are shown. Inside a top-level folder
                // A, A has no parent, so the root ArchiveItems are shown. A normal folder shows
                // its own SubArchiveItems.
                var folderItems = item.IsBackItem ? (item.ParentDirItem?.ParentDirItem == null ? ArchiveFile.ArchiveItems : item.ParentDirItem?.ParentDirItem?.SubArchiveItems) : (item?.SubArchiveItems);
                
                ArchiveItems?.Clear();
                ArchiveItems?.AddRange(folderItems);
            }
            else
            {
                // A user who is not logged in or not VIP gets the main window raised and the VIP
                // page instead of the entry.
                if (!Torlavex.AppBase.AppManager.Current.Account.IsLogin||!Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
                {
                    System.Windows.Application.Current.MainWindow?.FocusToTop();
                    VipUtil.OpenVip("双击预览", System.Windows.Application.Current.MainWindow);
                    return;
                }

                // The entry path is resolved under the temp folder and rejected if it leaves it,
                // so an entry such as "..\x.txt" resolves outside and nothing is extracted.
                var tempRoot = Path.GetFullPath(Path.GetTempPath());
                var targetPath = Path.GetFullPath(Path.Combine(tempRoot, item.Path));
                if (!targetPath.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                    return;

                // The password is requested only when PasswordLoaded is false; a null ArchiveFile
                // gives null and skips this.
                if (false == ArchiveFile?.PasswordLoaded)
                    await OperationUtil.TryGetArchivePassword(ArchiveFile);

                IsLoading = true;
                // Extracts only this entry into the temp root, keeping its relative path, so it
                // lands at targetPath.
                await SevenZip.TryDecompress(ArchiveFile, tempRoot, null, null, null,
                                                     new[] { item.Path }, false);
                IsLoading = false;
                
                // The path is quoted so that names with spaces reach explorer as one argument.
                Process.Start("explorer.exe", $"\"{targetPath}\"");
            }
        }

        [RelayCommand]
        private async Task StartDecompressAsync()
        {
            // The target is a folder beside the archive named after it without extension, e.g.
            // C:\d\a.zip gives C:\d\a.
            var output = Path.Combine(Path.GetDirectoryName(ArchiveFile?.FilePath), Path.GetFileNameWithoutExtension(ArchiveFile?.FilePath));

            if (!Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
            {
                VipUtil.OpenVip("文件预览-解压");
                return;
            }

            // The dialog closes only when extraction reports success.
            await OperationUtil.DeCompressAsync(new[] { ArchiveFile.FilePath }, output.CreateDirectory(), OperationMode.UnzipNow, null, null, success =>
            {
                if (success)
                    CloseAction?.Invoke();
            }, "FilePreviewerView");
        }

        [RelayCommand]
        private void BackParentDir()
        {
            // The list starts with a back item only inside a subfolder; the navigation call is
            // started without being awaited.
            if (ArchiveItems?.Count > 0 && ArchiveItems?.FirstOrDefault()?.IsBackItem == true)
                SwitchDirectoryAsync(ArchiveItems?.FirstOrDefault());
        }
    }
}
