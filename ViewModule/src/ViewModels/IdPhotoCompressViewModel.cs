/*
 * A WPF view model for an ID-photo compression dialog: it loads a source image, optionally
 * recolours its background through a resolved "IdPhoto" plugin, then resizes and compresses it to
 * a target byte size. LoadAsync copies the chosen preset into the editable size fields and runs
 * PreDealPhotoAsync, which records the original's metrics and calls AdjustPhoto. AdjustPhoto
 * writes each result into a shared temp folder, records its metrics and sets FinalImagePath.
 * SavePhoto copies that file to its destination for VIP users, and Unload empties the temp folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Const;
using Common.Utils;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Languages;
using Torlavex.AppBase;
using Torlavex.Analysis.Models;
using TorlaVex.Utils;
using Prism.Ioc;
using Prism.Mvvm;
using VipUnit.Utils;
using ViewModule.Models;
using ViewModule.Plugin;
using ViewModule.Utils;
using ViewModule.Views;
using Colors = System.Windows.Media.Colors;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;
using Torlavex.AppBase.Pay;
using PluginCommon;
using PluginCommon.Extensions;
using PluginCommon.Options;
using FileUtil = ViewModule.Utils.FileUtil;

namespace ViewModule.ViewModels;

public partial class IdPhotoCompressViewModel : BindableBase, IDialogResultable<bool>
{
    /// <summary>
    /// Dialog result exposed through HandyControl's IDialogResultable contract.
    /// </summary>
    public bool Result { get; set; }

    // 关闭行为委托（由View注入）
    public Action? CloseAction { get; set; }

    /// <summary>
    /// Owner window passed to the VIP prompt in SavePhoto, which dereferences it, so it must be set
    /// before a non-VIP user saves.
    /// </summary>
    public Window? View { get; set; }

    #region 原始图片

    /// <summary>
    /// Source image path. LoadAsync reads it, so it must be set before that command runs.
    /// </summary>
    private string? _imagePath;

    public string? ImagePath
    {
        get => _imagePath;
        set => SetProperty(ref _imagePath, value);
    }

    /// <summary>
    /// Frozen bitmap of the source, or null when loading failed.
    /// </summary>
    private BitmapImage? _originalBitmap;

    /// <summary>
    ///     原始图片
    /// </summary>
    public BitmapImage? OriginalBitmap
    {
        get => _originalBitmap;
        set => SetProperty(ref _originalBitmap, value);
    }

    #endregion

    /// <summary>
    /// Temp-folder path of the latest adjusted image, which SavePhoto copies out. It is assigned
    /// even when no file was written there.
    /// </summary>
    public string? FinalImagePath { get; set; }

    /// <summary>
    /// Every OutImageFormat value, for binding to a format picker.
    /// </summary>
    public Array? OutImageFormats => Enum.GetValues(typeof(OutImageFormat));

    /// <summary>
    /// Fixed presets pairing pixel sizes with millimetre sizes. SelectPhotoPreset is expected to be
    /// one of these before ChangePhotoPreset runs.
    /// </summary>
    public ObservableCollection<PhotoPreset> Presets { get; } =
    [
        new()
        {
            Name = "一寸", PixelWidth = 295, PixelHeight = 413,
            MmWidth = 25.0, MmHeight = 35.0
        },
        new()
        {
            Name = "两寸", PixelWidth = 413, PixelHeight = 579,
            MmWidth = 35.0, MmHeight = 49.0
        },
        new()
        {
            Name = "大一寸", PixelWidth = 390, PixelHeight = 567,
            MmWidth = 33.0, MmHeight = 48.0
        },
        new()
        {
            Name = "小一寸", PixelWidth = 260, PixelHeight = 378,
            MmWidth = 22.0, MmHeight = 32.0
        },
        new()
        {
            Name = "身份证", PixelWidth = 358, PixelHeight = 441,
            MmWidth = 26, MmHeight = 32.0
        },
        new()
        {
            Name = "护照", PixelWidth = 295, PixelHeight = 413,
            MmWidth = 25, MmHeight = 35.0
        },
        new()
        {
            Name = "驾驶证", PixelWidth = 260, PixelHeight = 378,
            MmWidth = 22, MmHeight = 32.0
        },
        new()
        {
            Name = "报考", PixelWidth = 295, PixelHeight = 413,
            MmWidth = 25, MmHeight = 35.0
        },
        new()
        {
            Name = "三寸", PixelWidth = 650, PixelHeight = 992,
            MmWidth = 55.0, MmHeight = 84.0
        },
        new()
        {
            Name = "四寸", PixelWidth = 898, PixelHeight = 1181,
            MmWidth = 76.0, MmHeight = 100.0
        }
    ];


    /// <summary>
    /// None means AdjustPhoto skips the plugin background step.
    /// </summary>
    private BackgroundColorOption? _selectedBackgroundColor = BackgroundColorOption.None;

    public BackgroundColorOption? SelectedBackgroundColor
    {
        get => _selectedBackgroundColor;
        set => SetProperty(ref _selectedBackgroundColor, value);
    }

    /// <summary>
    /// Only stores the option; the image is not reprocessed until AdjustPhoto runs again.
    /// </summary>
    [RelayCommand]
    void BackgroundChanged(BackgroundColorOption option)
    {
        SelectedBackgroundColor = option;
    }

    private PhotoPreset? _selectPhotoPreset;

    public PhotoPreset? SelectPhotoPreset
    {
        get => _selectPhotoPreset;
        set => SetProperty(ref _selectPhotoPreset, value);
    }

    /// <summary>
    /// Common and Pixel both make AdjustPhoto compress by PixelWidth and PixelHeight; Millimeter
    /// uses MmWidth and MmHeight.
    /// </summary>
    private PhotoSizeMode? _selectPhotoSizeMode = PhotoSizeMode.Common;

    public PhotoSizeMode? SelectPhotoSizeMode
    {
        get => _selectPhotoSizeMode;
        set => SetProperty(ref _selectPhotoSizeMode, value);
    }

    [RelayCommand]
    void PhotoSizeModeChanged(PhotoSizeMode mode)
    {
        SelectPhotoSizeMode = mode;
    }


    /// <summary>
    /// Target output size, counted in SelectedUnit. AdjustPhoto treats zero or negative values as
    /// 10.
    /// </summary>
    private int _expectSize = 10;

    public int ExpectSize
    {
        get => _expectSize;
        set => SetProperty(ref _expectSize, value);
    }

    private SizeUnit _selectedUnit = SizeUnit.KB;

    public SizeUnit SelectedUnit
    {
        get => _selectedUnit;
        set => SetProperty(ref _selectedUnit, value);
    }

    private int _pixelWidth;

    public int PixelWidth
    {
        get => _pixelWidth;
        set => SetProperty(ref _pixelWidth, value);
    }

    private int _pixelHeight;

    public int PixelHeight
    {
        get => _pixelHeight;
        set => SetProperty(ref _pixelHeight, value);
    }

    /// <summary>
    /// Whole millimetres. ChangePhotoPreset truncates the preset's double values into these fields.
    /// </summary>
    private int _mmWidth;

    public int MmWidth
    {
        get => _mmWidth;
        set => SetProperty(ref _mmWidth, value);
    }

    private int _mmHeight;

    public int MmHeight
    {
        get => _mmHeight;
        set => SetProperty(ref _mmHeight, value);
    }

    /// <summary>
    /// Startup sequence: the default save folder becomes the desktop, the preset sizes are copied
    /// in, then the photo in ImagePath is loaded and adjusted once.
    /// </summary>
    [RelayCommand]
    async Task LoadAsync()
    {
        OutPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        ChangePhotoPreset();
        await PreDealPhotoAsync(ImagePath!);
    }

    /// <summary>
    /// Overwrites any hand-edited sizes with the selected preset's values, for example 25.0 by 35.0
    /// mm becomes 25 and 35.
    /// </summary>
    [RelayCommand]
    void ChangePhotoPreset()
    {
        PixelWidth = SelectPhotoPreset!.PixelWidth;
        PixelHeight = SelectPhotoPreset.PixelHeight;
        MmWidth = (int)SelectPhotoPreset.MmWidth;
        MmHeight = (int)SelectPhotoPreset.MmHeight;
    }

    /// <summary>
    /// OutPath changes only when the folder dialog is confirmed.
    /// </summary>
    [RelayCommand]
    void ChangeOutPath()
    {
        var dialog = new SelectFolderDialog();
        if (dialog.ShowDialog())
            OutPath = dialog.Folder;
    }

    /// <summary>
    /// Shared by LoadAsync and OpenPhoto, so every newly chosen photo is measured and immediately
    /// adjusted.
    /// </summary>
    private async Task PreDealPhotoAsync(string filePath)
    {
        // Resets the background so a new photo is not recoloured with the previous photo's choice.
        SelectedBackgroundColor = BackgroundColorOption.None;
        ImagePath = filePath;
        OriginalBitmap = LoadBitmap(filePath);
        // LoadBitmap has already shown an error, so the old metrics and adjusted preview are left
        // as they were.
        if (OriginalBitmap == null) return;
        // PixelWidth and PixelHeight are the file's pixel counts whatever its DPI (Width and Height
        // are in 1/96-inch units); millimetres are taken from them at 300 dpi.
        OriginalPixelWidth = OriginalBitmap.PixelWidth;
        OriginalPixelHeight = OriginalBitmap.PixelHeight;
        OriginalMmWidth = Math.Round(UnitUtil.PixelsToMillimeters(OriginalBitmap.PixelWidth));
        OriginalMmHeight = Math.Round(UnitUtil.PixelsToMillimeters(OriginalBitmap.PixelHeight));
        // Byte length of the source file on disk, not of the decoded bitmap.
        OriginalPhotoSize = new FileInfo(filePath).Length;
        await AdjustPhoto();
    }

    [RelayCommand]
    async Task OpenPhoto()
    {
        Analyse.SendButtonEvent("证件照压缩", "选择图片");
        // Each supported extension is prefixed with "*" and joined with ";*", so entries ".png"
        // and ".jpg" give the filter "Image Files|*.png;*.jpg".
        var openFileDialog = new Microsoft.Win32.OpenFileDialog
            { Filter = "Image Files|*" + string.Join(";*", Format.SupportImageFormat) };

        if (openFileDialog.ShowDialog() == true)
        {
            await PreDealPhotoAsync(openFileDialog.FileName);
        }
    }

    private double _originalPixelWidth;

    public double OriginalPixelWidth
    {
        get => _originalPixelWidth;
        set => SetProperty(ref _originalPixelWidth, value);
    }

    private double _originalPixelHeight;

    public double OriginalPixelHeight
    {
        get => _originalPixelHeight;
        set => SetProperty(ref _originalPixelHeight, value);
    }

    private double _originalMmWidth;

    public double OriginalMmWidth
    {
        get => _originalMmWidth;
        set => SetProperty(ref _originalMmWidth, value);
    }

    private double _originalMmHeight;

    public double OriginalMmHeight
    {
        get => _originalMmHeight;
        set => SetProperty(ref _originalMmHeight, value);
    }

    private long _originalPhotoSize;

    public long OriginalPhotoSize
    {
        get => _originalPhotoSize;
        set => SetProperty(ref _originalPhotoSize, value);
    }

    private ImageSource? _adjustedBitmap;

    /// <summary>
    ///     调整后图片
    /// </summary>
    public ImageSource? AdjustedBitmap
    {
        get => _adjustedBitmap;
        set => SetProperty(ref _adjustedBitmap, value);
    }

    private double _adjustedPixelWidth;

    public double AdjustedPixelWidth
    {
        get => _adjustedPixelWidth;
        set => SetProperty(ref _adjustedPixelWidth, value);
    }

    private double _adjustedPixelHeight;

    public double AdjustedPixelHeight
    {
        get => _adjustedPixelHeight;
        set => SetProperty(ref _adjustedPixelHeight, value);
    }

    private double _adjustedMmWidth;

    public double AdjustedMmWidth
    {
        get => _adjustedMmWidth;
        set => SetProperty(ref _adjustedMmWidth, value);
    }

    private double _adjustedMmHeight;

    public double AdjustedMmHeight
    {
        get => _adjustedMmHeight;
        set => SetProperty(ref _adjustedMmHeight, value);
    }

    private long _adjustPhotoSize;

    public long AdjustPhotoSize
    {
        get => _adjustPhotoSize;
        set => SetProperty(ref _adjustPhotoSize, value);
    }

    /// <summary>
    /// Resolved by name from the Prism container when the view model is constructed.
    /// </summary>
    private readonly IPlugin _plugin = ContainerLocator.Container.Resolve<IPlugin>("IdPhoto");

    /// <summary>
    /// Two stages both write into TempIdPhotoDirectory: an optional background recolour, then a
    /// size-and-bytes compression of whichever file came out of the first stage. Any exception
    /// shows an info toast and leaves the previous adjusted values unchanged.
    /// </summary>
    [RelayCommand]
    async Task AdjustPhoto()
    {
        Analyse.SendButtonEvent("证件照压缩", "调整图片");
        if (string.IsNullOrEmpty(ImagePath) || !File.Exists(ImagePath)) return;
        try
        {
            // Original keeps the source extension, for example ".jpeg" stays ".jpeg"; any unlisted
            // format falls back to ".png".
            var ext = SelectOutImageFormat switch
            {
                OutImageFormat.Original => Path.GetExtension(ImagePath),
                OutImageFormat.Png => ".png",
                OutImageFormat.Jpg => ".jpg",
                _ => ".png"
            };

            // With the defaults of 10 and KB this gives 10 × 1024 = 10240 bytes.
            long targetBytes = ToBytes(ExpectSize > 0 ? ExpectSize : 10, SelectedUnit);
            string inputImagePath = ImagePath;
            // Both locals are captured by the plugin's ItemCompleted callback. On success they
            // redirect the size stage to the recoloured file; otherwise the size stage reads the
            // source.
            bool changedBgSuccess = false;
            string output = Path.Combine(TempIdPhotoDirectory, Path.GetFileNameWithoutExtension(ImagePath)).GenerateUniqueFileName(ext).Trim();
            
            // 处理背景色

            if (SelectedBackgroundColor is not BackgroundColorOption.None)
            {
                var colorHex = SelectedBackgroundColor switch
                {
                    BackgroundColorOption.Red => "#FE3333",
                    BackgroundColorOption.Blue => "#3399FF",
                    BackgroundColorOption.White => "#FFFFFF",
                    _ => "#FFFFFF"
                };
                // The plugin writes into the temp folder with the chosen extension and reports
                // each item through ItemCompleted.
                var option = new IdPhotoPluginOption()
                {
                    OutExtension = ext, BackgroundColor = colorHex, Output = TempIdPhotoDirectory, SourcePaths = [ImagePath],SendBurialPoint = p => AppManager.Current.Analysis.SendEvent(p as CustomEventData),ItemCompleted = (success,source,target) =>
                    {
                        if (success)
                        {
                            changedBgSuccess = true;
                            inputImagePath = target;
                        }
                    }
                };
                // Plugin configuration is assigned before Validate so the check uses the current
                // settings.
                _plugin.PluginInfos = ApplicationInfo.Instance.PluginConfig?.IdPhoto;
                TaskCompletionSource<bool>? tcs = null;
                // When validation fails, a download dialog runs the plugin's resource-loading task
                // first.
                if (!await _plugin.Validate())
                {
                    // Invoke with an async lambda returns that lambda's Task, so awaiting it waits
                    // until the dialog on the UI thread returns its result.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        tcs = new TaskCompletionSource<bool>();
                        var boolResult = await Dialog.Show<DownloadIdPhotoView>("IdPhoto").Initialize<DownloadIdPhotoViewModel>(s =>
                        {
                            s.Option = option;
                            s.Task = _plugin.LoadedResourceAsync<IdPhotoPluginOption>(option);
                        }).GetResultAsync<bool>();
                        tcs?.SetResult(boolResult); 
                    });
                }

                if (tcs != null) await tcs.Task;

                // The background run dialog follows in every case, whatever the download dialog
                // returned.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    tcs = new TaskCompletionSource<bool>();
                    var boolResult = await Dialog.Show<ChangePhotoBgLoadingView>("IdPhoto").Initialize<ChangePhotoBgLoadingViewModel>(s =>
                    {
                        s.Task = _plugin.Run<IdPhotoPluginOption>(option);
                    }).GetResultAsync<bool>();
                    tcs?.SetResult(boolResult); 
                });

                if (tcs != null) await tcs.Task;
                
                // A failed recolour only warns; the size stage still proceeds on the source image.
                if (!changedBgSuccess)
                    Growl.Warning(new GrowlInfo
                    {
                        Message = "证件照背景色调整失败!", ShowCloseButton = true, ShowDateTime = false, WaitTime = 3, Token = "IdPhoto"
                    });
            }

            if (File.Exists(inputImagePath))
            {
                // A new output name is built after the plugin step, so the compressed file gets
                // its own name in the temp folder.
                output = Path.Combine(TempIdPhotoDirectory, Path.GetFileNameWithoutExtension(ImagePath)).GenerateUniqueFileName(ext).Trim();
                // 处理尺寸
                switch (SelectPhotoSizeMode)
                {
                    case PhotoSizeMode.Common:
                    case PhotoSizeMode.Pixel:
                        IdPhotoUtil.CompressByPixelSizeAndTargetFileSize(inputImagePath, output, PixelWidth,
                            PixelHeight, targetBytes);
                        break;
                    // MmWidth and MmHeight are integers, so physical sizes here are whole
                    // millimetres.
                    case PhotoSizeMode.Millimeter:
                        IdPhotoUtil.CompressByPhysicalSizeMmAndTargetFileSize(inputImagePath, output, MmWidth, MmHeight,
                            targetBytes);
                        break;
                }
            }

            // The preview metrics are updated only when the compression step produced a file.
            if (File.Exists(output))
            {
                // The file's pixel counts, as for the original photo.
                var adjusted = LoadBitmap(output);
                AdjustedBitmap = adjusted;
                AdjustedPixelWidth = adjusted.PixelWidth;
                AdjustedPixelHeight = adjusted.PixelHeight;
                AdjustedMmWidth = Math.Round(UnitUtil.PixelsToMillimeters(adjusted.PixelWidth));
                AdjustedMmHeight = Math.Round(UnitUtil.PixelsToMillimeters(adjusted.PixelHeight));
                AdjustPhotoSize = new FileInfo(output).Length;
            }

            FinalImagePath = output;
        }
        catch (Exception e)
        {
            // The exception detail is dropped; only a localized failure message is shown.
            Growl.Info(new GrowlInfo
            {
                ShowDateTime = false, WaitTime = 2, Message = Language.Instance.GetResourceValue("AdjustedFailed")
            });
        }
    }

    /// <summary>
    /// Empties the same folder that TempIdPhotoDirectory returns, but does not create it when it is
    /// absent.
    /// </summary>
    [RelayCommand]
    void Unload()
    {
        string tempPath = Path.Combine(Path.GetTempPath(), "IdPhoto");

        if (!Directory.Exists(tempPath)) return;

        if (Directory.EnumerateFileSystemEntries(tempPath).Any())
            FileUtil.ForceDeleteAllFiles(tempPath);
    }

    /// <summary>
    /// Returns null after showing a message box when the file cannot be decoded, so callers check
    /// for null.
    /// </summary>
    private BitmapImage LoadBitmap(string path)
    {
        try
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            // OnLoad decodes the whole file during EndInit, so the file is not kept open
            // afterwards and temp files can later be deleted.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            // Freezing makes the bitmap immutable and usable from any thread.
            bitmap.Freeze();
            return bitmap;
        }
        catch (Exception ex)
        {
            MessageBox.Show("图片加载失败：" + ex.Message);
            return null;
        }
    }

    private OutImageFormat _selectOutImageFormat;

    public OutImageFormat SelectOutImageFormat
    {
        get => _selectOutImageFormat;
        set => SetProperty(ref _selectOutImageFormat, value);
    }

    private string? _outPath;

    public string? OutPath
    {
        get => _outPath;
        set => SetProperty(ref _outPath, value);
    }

    /// <summary>
    /// Each read rebuilds the path under the user's temp folder and creates the folder if needed,
    /// so callers can write to it directly.
    /// </summary>
    public string TempIdPhotoDirectory
    {
        get
        {
            string tempPath = Path.Combine(Path.GetTempPath(), "IdPhoto");
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            return tempPath;
        }
    }

    [RelayCommand]
    void SavePhoto()
    {
        Analyse.SendButtonEvent("证件照压缩", "保存图片");
        // Non-VIP users get the VIP prompt and nothing is copied.
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("证件照压缩-保存图片", View!);
            return;
        }

        // Nothing happens if no adjusted file exists yet.
        if (!File.Exists(FinalImagePath)) return;
        try
        {
            // IsOriginalFolder defaults to true, so by default the result goes next to the source
            // photo; otherwise it goes to OutPath, which starts as the desktop.
            string destPath = IsOriginalFolder
                ? Path.GetDirectoryName(ImagePath)!
                : OutPath!;
            // Uses the source's base name with the adjusted file's extension, so for example a
            // me.png source saved as JPG is named from "me" with ".jpg".
            string path = Path.Combine(destPath, Path.GetFileNameWithoutExtension(ImagePath) ?? "").GenerateUniqueFileName(Path.GetExtension(FinalImagePath));
            File.Copy(FinalImagePath!, path, true);
            Growl.Success(new GrowlInfo
            {
                ShowDateTime = false, ShowCloseButton = false, WaitTime = 2,
                Message = Language.Instance.GetResourceValue("SaveSuccess"), Token = "IdPhoto"
            });
            // Shows the saved file to the user after the success toast.
            FileUtil.FocusFiles([path]);
        }
        catch (Exception e)
        {
            Growl.Warning(new GrowlInfo
            {
                ShowCloseButton = true, ShowDateTime = false, Message = Language.Instance.GetResourceValue("SaveFailed"), Token = "IdPhoto"
            });
        }
    }


    private bool _isOriginalFolder = true;

    public bool IsOriginalFolder
    {
        get => _isOriginalFolder;
        set => SetProperty(ref _isOriginalFolder, value);
    }

    /// <summary>
    /// The long literal makes the multiplication 64-bit, so 3000 MB gives 3,145,728,000 bytes
    /// without overflowing an int. Units other than B, KB and MB throw.
    /// </summary>
    public long ToBytes(int value, SizeUnit unit)
    {
        return unit switch
        {
            SizeUnit.B => value,
            SizeUnit.KB => value * 1024L,
            SizeUnit.MB => value * 1024L * 1024L,
            _ => throw new ArgumentOutOfRangeException(nameof(unit), unit, "不支持的单位")
        };
    }

    /// <summary>
    /// Leaves closing to whatever delegate the view injected; nothing happens when none is set.
    /// </summary>
    [RelayCommand]
    void Close()
    {
        CloseAction?.Invoke();
    }
}
