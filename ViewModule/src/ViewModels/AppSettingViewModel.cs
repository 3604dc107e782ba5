/*
 * Edits the application settings and the file-type associations. On load, it reads the stored
 * settings into the shared AppSettingInfo, copies them onto its own bindable properties and builds
 * one selectable entry per association format. AllSelected shows whether every entry is selected,
 * and FormatSelectChanged pushes one choice down to all entries. Save copies the values back,
 * rebuilds the associated format list from the selected entries, stores the settings and the
 * language, then updates the associations and shows a toast.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Models;
using HandyControl.Controls;
using HandyControl.Data;
using TorlaVex.Stores;
using TorlaVex;
using TorlaVex.Extensions;
using Prism.Mvvm;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;

namespace ViewModule.ViewModels;

public partial class AppSettingViewModel : BindableBase
{
    private readonly AppSettingInfo _appSettingInfo;
    private ArchiveLanguage _archiveLanguage;
    private DeCompressBehavior _behavior;
    private bool _isAssociated;
    private bool _isExplore;
    public ObservableCollection<AssociateFileViewModel> FileTypes { get; } = [];
    private bool? _allSelected;

    private bool _isRecommended;

    private bool _showRecommended;

    public AppSettingViewModel(AppSettingInfo appSettingInfo)
    {
        _appSettingInfo = appSettingInfo;
        // Using this instance as the lock lets WPF bindings see changes to FileTypes made off the
        // UI thread; any such change must lock on this same object.
        BindingOperations.EnableCollectionSynchronization(FileTypes, this);
    }

    public ArchiveLanguage Language
    {
        get => _archiveLanguage;
        set => SetProperty(ref _archiveLanguage, value);
    }


    public DeCompressBehavior Behavior
    {
        get => _behavior;
        set => SetProperty(ref _behavior, value);
    }


    public bool IsAssociated
    {
        get => _isAssociated;
        set => SetProperty(ref _isAssociated, value);
    }

    public bool IsRecommended
    {
        get => _isRecommended;
        set => SetProperty(ref _isRecommended, value);
    }

    public bool ShowRecommended
    {
        get => _showRecommended;
        set => SetProperty(ref _showRecommended, value);
    }

    public bool IsExplore
    {
        get => _isExplore;
        set => SetProperty(ref _isExplore, value);
    }

    public bool? AllSelected
    {
        get => _allSelected;
        set => SetProperty(ref _allSelected, value);
    }


    [RelayCommand]
    private void ItemStatusChanged()
    {
        // Gives true only when every entry is selected, otherwise false; an empty list gives true,
        // because TrueForAll holds on no items.
        AllSelected = FileTypes?.ToList().TrueForAll(p => p.IsSelected);
    }

    [RelayCommand]
    private void Loaded()
    {
        var info = SettingUtil.InitSetting();
        // The fresh settings go into the shared instance first and are then copied onto this view
        // model, so both hold the same values.
        _appSettingInfo.CopyFrom(info);
        this.CopyFrom(_appSettingInfo);
        // The language comes from its own store and replaces whatever the copy above set.
        Language = SettingUtil.GetLanguage();
        FileTypes?.Clear();
        foreach (var s in Common.Const.Format.AssociationFormat)
        {
            // Content is the extension in upper case without dots, so ".zip" shows as "ZIP"; an
            // entry starts selected only if the stored list contains its extension.
            FileTypes?.Add(new AssociateFileViewModel
            {
                AssociateFile = new AssociateFile() { Extension = s, Content = s.ToUpper().Replace(".", "") },
                IsSelected = _appSettingInfo?.AssociatedFileFormat?.Contains(s) == true
            });
        }

        AllSelected = FileTypes?.ToList().TrueForAll(p => p.IsSelected);
    }

    [RelayCommand]
    private void FormatSelectChanged(bool? status)
    {
        foreach (var p in FileTypes ?? [])
        {
            // A null (indeterminate) status clears every entry, just like false.
            p.IsSelected = status is true;
        }
    }

    [RelayCommand]
    private void Save()
    {
        try
        {
            _appSettingInfo.CopyFrom(this);
            // The list is created if missing and then emptied, so it ends up holding exactly the
            // extensions now selected.
            _appSettingInfo.AssociatedFileFormat ??= [];
            _appSettingInfo.AssociatedFileFormat?.Clear();
            foreach (var s in FileTypes?.Where(p => p.IsSelected).Select(p => p.AssociateFile?.Extension) ??
                              Array.Empty<string>())
                _appSettingInfo.AssociatedFileFormat?.Add(s);

            SettingUtil.SaveSetting(_appSettingInfo);
            SettingUtil.SaveLanguage(Language);
            var unselected = FileTypes?.Where(p => !p.IsSelected).Select(x => x.AssociateFile?.Extension);
            // Associations for deselected extensions are cancelled before the selected ones are
            // registered with this executable and the Icons folder.
            FileAssociation.DesktopFileAssociationUtil.CancelAssociation(AppInfo.Instance.Platform.GetRegisterPrefix(), unselected != null ? [..unselected] : null);
            FileAssociation.DesktopFileAssociationUtil.SetAssociation(AppInfo.Instance.Platform.GetRegisterPrefix(), Environment.ProcessPath,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons"),
                _appSettingInfo.AssociatedFileFormat?.ToArray() ?? []);
            // Icons are refreshed after both association changes.
            FileAssociation.DesktopFileAssociationUtil.FlushIcons();

            Growl.Success(new GrowlInfo
            {
                Message = Languages.Language.Instance.GetResourceValue("AsvSaveSuccess"),
                ShowCloseButton = true,
                WaitTime = 2, Token = "Setting"
            });
        }
        catch (Exception)
        {
            Growl.Error(new GrowlInfo
            {
                Message = Languages.Language.Instance.GetResourceValue("AsvSaveException"),
                ShowCloseButton = true,
                WaitTime = 2, Token = "Setting"
            });
        }
    }


    [RelayCommand]
    private void BehaviorChanged(DeCompressBehavior behavior)
    {
        Behavior = behavior;
    }


    [RelayCommand]
    private void RestoreDefault()
    {
        foreach (var p in FileTypes ?? [])
        {
            p.IsSelected = true;
        }

        Behavior = DeCompressBehavior.ToMachineName;
        // This is null when the language list is empty or missing.
        Language = CommonResource.Instance.ArchiveLanguages?.FirstOrDefault();
        IsAssociated = true;

        // Saving here at once stores the defaults and reapplies every association.
        Save();
    }
}
