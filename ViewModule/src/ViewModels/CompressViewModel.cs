/*
 * Backs the compress dialog. Loaded fills Formats according to what is being compressed and picks
 * the default format, level, volume size and unit. Commands from the view then change the format,
 * mode, volume unit and password, and FormatChanged turns AddSecretEnable on or off. Operate sends
 * non-VIP users to the VIP page when a paid option is chosen; otherwise it passes every selection
 * to OperationUtil.CompressAsync and closes the dialog. Formats starts empty, so Loaded must run
 * before any lookup by format name can find an entry.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using Common.Utils;
using HandyControl.Controls;
using HandyControl.Data;
using Languages;
using TorlaVex.Utils;
using VipUnit.Card;
using VipUnit.Extensions;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;
using ViewModule.Views;
using VipUnit.Utils;

namespace ViewModule.ViewModels;

public partial class CompressViewModel : OperationBaseViewModel
{
    /// <summary>
    /// Only Loaded fills this list; the constructor registers this instance as the lock WPF takes
    /// when the bound collection is changed from another thread.
    /// </summary>
    public ObservableCollection<CompressFormat> Formats { get; } = [];

    /// <summary>
    /// InputSecret sets this back to false when the password dialog returns nothing usable.
    /// </summary>
    private bool _addSecret;

    public bool AddSecret
    {
        get => _addSecret;
        set => SetProperty(ref _addSecret, value);
    }

    /// <summary>
    /// Operate sends this only while AddSecret is true; otherwise it sends an empty string.
    /// </summary>
    private string? _secret;

    public CompressLevel? CurrentCompressLevel
    {
        get => _currentCompressLevel;
        set => SetProperty(ref _currentCompressLevel, value);
    }

    public VolumeUnit? CurrentVolumeSize
    {
        get => _currentVolumeSize;
        set => SetProperty(ref _currentVolumeSize, value);
    }

    public string? VolumeSizeText
    {
        get => _volumeSizeText;
        set => SetProperty(ref _volumeSizeText, value);
    }

    public CompressFormat? CurrentFormat
    {
        get => _currentFormat;
        set => SetProperty(ref _currentFormat, value);
    }

    public VolumeUnit? CurrentVolumeUnit
    {
        get => _currentVolumeUnit;
        set => SetProperty(ref _currentVolumeUnit, value);
    }

    public CompressViewModel()
    {
        BindingOperations.EnableCollectionSynchronization(Formats, this);
    }

    #region Commands

    [RelayCommand]
    private void FormatChanged(CompressFormat format)
    {
        CurrentFormat = format;
        // These three formats are offered only for a single file (see Loaded); they and tar, for
        // which 7-Zip ignores -p, get no password option.
        AddSecretEnable = !(CurrentFormat.Name is "gz" or "bz2" or "xz" or "tar");
    }

    /// <summary>
    /// Starts true, so the password option is offered until a format that excludes it is chosen.
    /// </summary>
    private bool _addSecretEnable = true;

    public bool AddSecretEnable
    {
        get => _addSecretEnable;
        set => SetProperty(ref _addSecretEnable, value);
    }

    [RelayCommand]
    private void CompressModeChanged(CompressMode mode)
    {
        // The mode is stored before the switch so that Operate can check for SmallVolume when
        // deciding whether VIP is needed.
        CompressMode = mode;
        switch (mode)
        {
            // Every mode except SmallVolume falls back to zip at level 5; either value is null if
            // no matching entry exists.
            default:
            {
                CurrentFormat = Formats?.FirstOrDefault(p => p.Name.Equals("zip"));
                CurrentCompressLevel = CompressParam.Instance.Levels?.FirstOrDefault(p => p.Level == 5);
                break;
            }
            case CompressMode.SmallVolume:
            {
                CurrentFormat = Formats?.FirstOrDefault(p => p.Name.Equals("7z"));
                CurrentCompressLevel = CompressParam.Instance.Levels?.FirstOrDefault(p => p.Level == 9);
                break;
            }
        }
    }

    /// <summary>
    /// A plain property that raises no change notification, so the view does not refresh when it is
    /// set here.
    /// </summary>
    public CompressMode CompressMode { get; set; }

    [RelayCommand]
    private async Task InputSecret()
    {
        // Checking the box opens the password prompt, and unchecking it discards any stored
        // password.
        if (AddSecret)
        {
            //创建密码输入文本框
            var owner = Application.Current.MainWindow;

            DialogInfo dialogInfo = new()
            {
                MaskOpacity = 0.1,
            };

            // Shows PasswordView over the main window with IsVerification set and waits for its
            // string result.
            _secret = await WinTypeDialog.ShowDialog<PasswordView, PasswordViewModel>(null, owner, dialogInfo, s => s.IsVerification = true).GetResultAsync<string>();

            // A null, empty or whitespace result, such as from a cancelled dialog, unchecks
            // AddSecret so no blank password is ever applied.
            AddSecret = !string.IsNullOrWhiteSpace(_secret);
        }
        else
        {
            _secret = string.Empty;
        }
    }


    public override void Loaded()
    {
        base.Loaded();
        //初始加载
        if (FileNames?.Length > 0)
        {
            // Clearing first stops a repeated Loaded call from adding the same formats twice.
            Formats?.Clear();
            ObservableCollection<CompressFormat> formats = new()
            {
                new CompressFormat
                {
                    Name = "zip",
                    NeedVip = false,
                },
                new CompressFormat
                {
                    Name = "7z",
                    NeedVip = true,
                },
                new CompressFormat
                {
                    Name = "tar",
                    NeedVip = true,
                }
            };
            // For example, one plain file gets six formats, while a folder or two files get only
            // zip, 7z and tar.
            if ((FileNames?.ToList().Exists(Directory.Exists) ?? false) || FileNames?.Length > 1)
            {
                foreach (var item in formats)
                {
                    Formats?.Add(item);
                }
            }
            else
            {
                // The three-item list built above is replaced here by the full six-item list.
                formats =
                [
                    new CompressFormat
                    {
                        Name = "zip",
                        NeedVip = false,
                    },
                    new CompressFormat
                    {
                        Name = "7z",
                        NeedVip = true,
                    },
                    new CompressFormat
                    {
                        Name = "tar",
                        NeedVip = true,
                    },
                    new CompressFormat
                    {
                        Name = "gz",
                        NeedVip = true,
                    },
                    new CompressFormat
                    {
                        Name = "bz2",
                        NeedVip = true,
                    },
                    new CompressFormat
                    {
                        Name = "xz",
                        NeedVip = true,
                    }
                ];
                foreach (var item in formats)
                {
                    Formats?.Add(item);
                }
            }

            // The default is 7z at level 9, and 7z is flagged NeedVip, so a non-VIP user who keeps
            // the default reaches the VIP page in Operate.
            CurrentFormat = Formats?.FirstOrDefault(p => p.Name.Equals("7z"));
            CurrentCompressLevel =
                CompressParam.Instance.Levels?.FirstOrDefault(p => p.Level == 9);
            CurrentVolumeSize = CompressParam.Instance.VolumeSize?.FirstOrDefault();
            // Takes the entry at index 2, which requires VolumeUnit to hold at least three
            // entries.
            CurrentVolumeUnit = CompressParam.Instance.VolumeUnit[2];
        }
    }

    [RelayCommand]
    private void VolumeSizeChanged(VolumeUnit unit)
    {
        if (null == unit)
            return;
        // The 自定义 entry leaves the current unit unchanged, so the user can type a size in
        // VolumeSizeText.
        if (unit?.Unit?.Equals("自定义") ?? false)
            return;
        // A preset size selects the VolumeUnit with the same Unit string so that the two selectors
        // agree; if none matches, the unit stays as it is.
        var cur = CompressParam.Instance.VolumeUnit.FirstOrDefault(
            p => p.Unit.Equals(unit.Unit));
        if (cur is not null)
            CurrentVolumeUnit = cur;
    }

    public override async Task Operate()
    {
        Analyse.SendButtonEvent("压缩", "立即压缩");

        // Any one of a NeedVip format, small-volume mode or a password sends a non-VIP user to the
        // VIP page, and nothing is compressed.
        if (CurrentFormat?.NeedVip == true || CompressMode == CompressMode.SmallVolume || AddSecret)
            if (!Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
            {
                VipUtil.OpenVip("压缩-立即压缩");
                return;
            }

        // The typed size text and the current unit's Unit string are combined into a new
        // VolumeUnit; errors reported during compression come back through Error.
        await OperationUtil.CompressAsync(FileNames, TargetFolder, CurrentFormat,
            AddSecret ? _secret : "", new VolumeUnit
            {
                Description = VolumeSizeText,
                Unit = CurrentVolumeUnit.Unit
            }, CurrentVolumeUnit, CurrentCompressLevel, Error, OperationMode.CompressNow);
        // Runs once CompressAsync finishes without throwing, even if errors were shown through
        // Error.
        CloseAction?.Invoke();
    }

    /// <summary>
    /// Shows a three-second warning under the ZipView growl token.
    /// </summary>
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

    private CompressLevel? _currentCompressLevel;

    private VolumeUnit? _currentVolumeSize;

    private CompressFormat? _currentFormat;

    private VolumeUnit? _currentVolumeUnit;

    private string? _volumeSizeText;

    #endregion
}
