/*
 * Backs the home screen of a compression tool. Each relay command records an analytics event,
 * collects files from a drop or an open-file dialog, and hands them to a compress, decompress,
 * image, video, ID-photo or document-plugin dialog. Construction picks platform-specific icon
 * paths, starts loading the dated banner, and starts a ten-minute coupon countdown that feeds
 * CouponTime. The Loaded command runs once: it downloads the plugin match config into
 * ApplicationInfo, then copies its Pdf, Ppt and Word sections onto the three named plugins that
 * the document commands later pass to OperationUtil. The Pdf, Ppt and Word commands send non-VIP
 * users to the VIP page, report outcomes through notification cards, and report errors as Growl
 * warnings under the ZipView token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Const;
using Common.Utils;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using Newtonsoft.Json;
using TorlaVex;
using TorlaVex.Utils;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using PluginCommon.Options;
using VipUnit.Card;
using VipUnit.Enums;
using VipUnit.Extensions;
using CardLayout = VipUnit.Enums.CardLayout;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.Models;
using ViewModule.Plugin;
using ViewModule.SelectFilePlugin;
using ViewModule.Utils;
using ViewModule.Views;
using VipUnit.Utils;

namespace ViewModule.ViewModels;

public partial class ZipViewModel : BindableBase
{
    /// <summary>
    /// Used only by Settings, to navigate MainRegion.
    /// </summary>
    private readonly IRegionManager _regionManager;
    /// <summary>
    /// Starts as None and changes only when InitBanner finds an entry that covers today and whose
    /// name parses into a BannerType member.
    /// </summary>
    private BannerType _bannerType = BannerType.None;
    private TimeSpan _couponTime;
    /// <summary>
    /// Its token is handed to the coupon countdown started in the constructor.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// One client from the factory, reused for both the banner request and the plugin config
    /// request.
    /// </summary>
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Set only at the end of LoadedAsync, so later Loaded invocations skip the remote fetch and
    /// the context-menu processing.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Default icon paths, kept on any platform SetIcons does not list; the listed platforms
    /// overwrite all seven of them.
    /// </summary>
    private string? _decompressIcon = "/ViewModule;component/Images/ZipView/uncompress.png";
    private string? _compressIcon = "/ViewModule;component/Images/ZipView/compress.png";
    private string? _imageCompressIcon = "/ViewModule;component/Images/ZipView/ImageCompress.png";
    private string? _videoCompressIcon = "/ViewModule;component/Images/ZipView/VideoCompress.png";
    private string? _wordCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_word.png";
    private string? _pptCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_ppt.png";
    private string? _pdfCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_pdf.png";
    private bool _showBanner;
    /// <summary>
    /// Resolved by registration name when the instance is created, because field initializers run
    /// before the constructor body. LoadedAsync later fills their PluginInfos, and the document
    /// commands pass them to OperationUtil.
    /// </summary>
    private readonly IPlugin _pdf = ContainerLocator.Container.Resolve<IPlugin>("Pdf");
    private readonly IPlugin _ppt = ContainerLocator.Container.Resolve<IPlugin>("Ppt");
    private readonly IPlugin _word = ContainerLocator.Container.Resolve<IPlugin>("Word");

    /// <summary>
    /// _httpClient must be assigned before InitBanner, which uses it. The banner task is not
    /// awaited, so the constructor returns while the request is in flight and BannerType may change
    /// after construction.
    /// </summary>
    public ZipViewModel(IRegionManager regionManager, IHttpClientFactory factory)
    {
        SetIcons();
        _regionManager = regionManager;
        _httpClient = factory.CreateClient();
        InitBanner();
        _cancellationTokenSource = new CancellationTokenSource();
        // Progress<TimeSpan> posts each report through the SynchronizationContext captured here.
        // When the view model is built on the UI thread, the CouponTime setter and its change
        // notification therefore run on that thread.
        CouponUtil.CountdownAsync(TimeSpan.FromMinutes(10), new Progress<TimeSpan>(t => CouponTime = t),
            _cancellationTokenSource.Token);
    }

#region property

    public BannerType BannerType
    {
        get => _bannerType;
        set => SetProperty(ref _bannerType, value);
    }

    public TimeSpan CouponTime
    {
        get => _couponTime;
        set => SetProperty(ref _couponTime, value);
    }

    public string? DecompressIcon
    {
        get => _decompressIcon;
        set => SetProperty(ref _decompressIcon, value);
    }

    public string? CompressIcon
    {
        get => _compressIcon;
        set => SetProperty(ref _compressIcon, value);
    }

    public string? ImageCompressIcon
    {
        get => _imageCompressIcon;
        set => SetProperty(ref _imageCompressIcon, value);
    }

    public string? VideoCompressIcon
    {
        get => _videoCompressIcon;
        set => SetProperty(ref _videoCompressIcon, value);
    }

    public string? WordCompressIcon
    {
        get => _wordCompressIcon;
        set => SetProperty(ref _wordCompressIcon, value);
    }

    public string? PptCompressIcon
    {
        get => _pptCompressIcon;
        set => SetProperty(ref _pptCompressIcon, value);
    }

    public string? PdfCompressIcon
    {
        get => _pdfCompressIcon;
        set => SetProperty(ref _pdfCompressIcon, value);
    }

    public bool ShowBanner
    {
        get => _showBanner;
        set => SetProperty(ref _showBanner, value);
    }
#endregion

    /// <summary>
    /// Chooses one of three icon sets from AppInfo.Instance.Platform. Evritra3 gets the _new
    /// images, the seven platforms listed together get the _evritra2 images, and every other
    /// platform keeps the field defaults. The setters raise change notifications even though they
    /// run before any binding exists.
    /// </summary>
    private void SetIcons()
    {
        var app = TorlaVex.AppInfo.Instance;
        switch (app.Platform)
        {
            case PublishPlatform.Evritra3:
                DecompressIcon = "/ViewModule;component/Images/ZipView/uncompress_new.png";
                CompressIcon = "/ViewModule;component/Images/ZipView/compress_new.png";
                ImageCompressIcon = "/ViewModule;component/Images/ZipView/img_compress.png";
                VideoCompressIcon = "/ViewModule;component/Images/ZipView/video_compress_new.png";
                WordCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_word_new.png";
                PptCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_ppt_new.png";
                PdfCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_pdf_new.png";
                break;

            case PublishPlatform.Evritra2:
            case PublishPlatform.Evritra4:
            case PublishPlatform.Evritra7:
            case PublishPlatform.Evritra8:
            case PublishPlatform.Evritra11:
            case PublishPlatform.Evritra16:
            case PublishPlatform.Evritra18:
                DecompressIcon = "/ViewModule;component/Images/ZipView/uncompress_evritra2.png";
                CompressIcon = "/ViewModule;component/Images/ZipView/compress_evritra2.png";
                ImageCompressIcon = "/ViewModule;component/Images/ZipView/ImageCompress_evritra2.png";
                VideoCompressIcon = "/ViewModule;component/Images/ZipView/VideoCompress_evritra2.png";
                WordCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_word_evritra2.png";
                PptCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_ppt_evritra2.png";
                PdfCompressIcon = "/ViewModule;component/Images/ZipView/ic_file_pdf_evritra2.png";
                break;
        }
    }

    /// <summary>
    /// Runs once per instance because of the _isInitialized guard. The order is needed: the remote
    /// plugin config is fetched before the plugins read it, and the startup arguments are processed
    /// only after the plugins have their infos.
    /// </summary>
    [RelayCommand]
    private async Task LoadedAsync()
    {
        if (_isInitialized) return;
        // If the fetch returns empty, PluginConfig keeps whatever it already held. When that is
        // null, the ?. reads below give each plugin null PluginInfos.
        await GetPluginInfoAsync();
        _pdf.PluginInfos = ApplicationInfo.Instance.PluginConfig?.Pdf;
        _ppt.PluginInfos = ApplicationInfo.Instance.PluginConfig?.Ppt;
        _word.PluginInfos = ApplicationInfo.Instance.PluginConfig?.Word;
        // Passes the process arguments and command data recorded in ApplicationInfo to the
        // context-menu handler, after the three plugins are configured.
        AppContextMenuUtil.ProcessContextMenuTask(ApplicationInfo.Instance.Args, ApplicationInfo.Instance.CommandData);
        _isInitialized = true;
        // NextDouble is in [0, 1), so the value falls in [20, 30) with one decimal. For example,
        // 0.347 gives 3.47 + 20 = 23.47, which is stored as 23.5.
        ApplicationInfo.Instance.SoftCompressSize = Math.Round(new Random().NextDouble() * 10 + 20, 1);
    }

    /// <summary>
    /// Downloads the banner list for the windows-zip channel. An empty response leaves BannerType
    /// unchanged.
    /// </summary>
    private async Task InitBanner()
    {
        var data = await _httpClient.FetchContentAsync("Config/banner.json", "windows-zip");
        if (string.IsNullOrEmpty(data)) return;
        var infos = JsonConvert.DeserializeObject<List<BannerInfo>>(data);
        // Both bounds are inclusive and compared against today's date at midnight, so an entry
        // whose End is today still matches. When several entries cover today, the first one in
        // list order wins.
        var bannerInfo = infos?.FirstOrDefault(p => p.Start <= DateTime.Now.Date && p.End >= DateTime.Now.Date);
        // The name is parsed case-insensitively, so "none" or "NONE" both map to BannerType.None.
        // An unknown name, or no matching entry, leaves the current value.
        if (bannerInfo != null && Enum.TryParse<BannerType>(bannerInfo.Name, true, out var type))
            BannerType = type;
    }

    /// <summary>
    /// Stores the downloaded plugin match config in the shared ApplicationInfo singleton, where
    /// LoadedAsync reads it.
    /// </summary>
    private async Task GetPluginInfoAsync()
    {
        var data = await _httpClient.FetchContentAsync("Config/plugin_match.json", "windows-zip");
        if (string.IsNullOrEmpty(data)) return;
        // A JSON body of null deserializes to null, which overwrites any earlier config.
        ApplicationInfo.Instance.PluginConfig = JsonConvert.DeserializeObject<PluginConfig>(data);
    }

    /// <summary>
    /// Forwards the binding's source label to the VIP page, with the main window as owner.
    /// </summary>
    [RelayCommand]
    private static void OpenVipPage(string source)
    {
        VipUtil.OpenVip(source, Application.Current.MainWindow);
    }

    /// <summary>
    /// Swaps the content of MainRegion for SettingsView through Prism navigation.
    /// </summary>
    [RelayCommand]
    private void Settings()
    {
        _regionManager.RequestNavigate("MainRegion", "SettingsView");
    }

    [RelayCommand]
    private void Close()
    {
        Application.Current.MainWindow?.Close();
    }

    /// <summary>
    /// Unlike Close, this dereferences MainWindow without a null check, so it needs a main window
    /// to exist.
    /// </summary>
    [RelayCommand]
    private void Minimize()
    {
        Application.Current.MainWindow!.WindowState = WindowState.Minimized;
    }

    [RelayCommand]
    private void UserCenter()
    {
        AppManager.Current.Account.ShowUserWindow(Application.Current.MainWindow);
    }

    /// <summary>
    /// Dropped paths go to the decompress dialog without being filtered by format. Awaiting
    /// GetResultAsync keeps the command busy until the dialog returns, and the boolean result is
    /// ignored.
    /// </summary>
    [RelayCommand]
    private async Task DragDecompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "拖拽解压");
        await WinTypeDialog.ShowDialog<DecompressView, DecompressViewModel>(null!,
            Application.Current.MainWindow!, new DialogInfo
            {
                AdaptiveToOwner = true,
                MaskOpacity = 0.1,
                IsDragElement = true
            }, s => { s.FileNames = files; }).GetResultAsync<bool>();
    }

    /// <summary>
    /// Same flow as DragDecompressAsync, but it opens the compress dialog for the dropped paths.
    /// </summary>
    [RelayCommand]
    private async Task DragCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "拖拽压缩");
        await WinTypeDialog.ShowDialog<CompressView, CompressViewModel>(null!,
            Application.Current.MainWindow!, new DialogInfo
            {
                AdaptiveToOwner = true,
                MaskOpacity = 0.1,
                IsDragElement = true
            }, s => { s.FileNames = files; }).GetResultAsync<bool>();
    }

    /// <summary>
    /// The dialog call is not awaited, so this command returns once the decompress dialog has been
    /// opened.
    /// </summary>
    [RelayCommand]
    private void Decompress()
    {
        Analyse.SendButtonEvent("首页", "解压点击");
        var fileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = true,
            Filter = "All Files|*" + string.Join(";*", Format.SupportDecompressFormat)
        };
        // Cancelling the dialog returns false, and nothing opens.
        if (fileDialog.ShowDialog() == false) return;
        WinTypeDialog.ShowDialog<DecompressView, DecompressViewModel>(null!,
            Application.Current.MainWindow!, new DialogInfo
            {
                AdaptiveToOwner = true,
                MaskOpacity = 0.1,
                IsDragElement = true
            }, s => { s.FileNames = fileDialog.FileNames; }).GetResultAsync<bool>();
    }

    /// <summary>
    /// Uses a native selector that returns an unmanaged array of string pointers instead of
    /// OpenFileDialog. A false result means nothing was chosen.
    /// </summary>
    [RelayCommand]
    private async Task CompressAsync()
    {
        Analyse.SendButtonEvent("首页", "压缩点击");
        var result = SelectFileHelper.TryOpenSelectFileDialog(out var hGlobal, out var length);
        if (!result) return;
        // A zero length opens no dialog.
        if (length > 0)
        {
            var fileNames = new string[length];
            for (var i = 0; i < length; i++)
            {
                // Each pointer is IntPtr.Size bytes wide, so on a 64-bit process entry 2 is read
                // at byte offset 16.
                var namePtr = Marshal.ReadIntPtr(hGlobal, i * IntPtr.Size);
                // Each pointer is read as a null-terminated UTF-16 string, and a null pointer
                // becomes an empty name.
                fileNames[i] = Marshal.PtrToStringUni(namePtr) ?? string.Empty;
            }

            await WinTypeDialog.ShowDialog<CompressView, CompressViewModel>(null!,
                Application.Current.MainWindow!,
                new DialogInfo
                {
                    AdaptiveToOwner = true,
                    MaskOpacity = 0.1,
                    IsDragElement = true
                }, s => { s.FileNames = fileNames; }).GetResultAsync<bool>();
            // Freed only after the dialog closes. The names are already copied into managed
            // strings by then. FreeCoTaskMem requires the block to come from the COM task
            // allocator.
            Marshal.FreeCoTaskMem(hGlobal);
        }
    }

    /// <summary>
    /// Logs through AppManager's analysis channel with a fixed event name instead of
    /// Analyse.SendButtonEvent. It then resolves the window from the container and shows it without
    /// a modal wait.
    /// </summary>
    [RelayCommand]
    private void ShowFileManager()
    {
        AppManager.Current.Analysis.SendEvent(new()
        {
            EventName = "MainPage_FileManage"
        });
        var view = ContainerLocator.Container.Resolve<FileManagerView>();
        view.Show();
    }

    /// <summary>
    /// Same pattern as ShowFileManager, for the soft-compress window and its own event name.
    /// </summary>
    [RelayCommand]
    private void ShowSoftCompress()
    {
        AppManager.Current.Analysis.SendEvent(new()
        {
            EventName = "MainPage_SoftCompress"
        });
        var view = ContainerLocator.Container.Resolve<SoftCompressView>();
        view.Show();
    }

    #region Image

    /// <summary>
    /// The token "HomePage" places the HandyControl dialog in the dialog container registered under
    /// that token, not in a separate window.
    /// </summary>
    [RelayCommand]
    private async Task DragImageCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "图片拖拽压缩");
        await Dialog.Show<ImageCompressView>("HomePage")
            .Initialize<ImageCompressViewModel>(s => s.FileNames = files)
            .GetResultAsync<bool>();
    }

    /// <summary>
    /// Only an explicit true from the dialog opens the image compress dialog; cancel leaves the
    /// command with no effect.
    /// </summary>
    [RelayCommand]
    private async Task ImageCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "图片压缩");
        var fileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = true,
            Filter = "Image Files|*" + string.Join(";*", Format.SupportImageFormat)
        };
        if (fileDialog.ShowDialog() == true)
        {
            await Dialog.Show<ImageCompressView>("HomePage")
                .Initialize<ImageCompressViewModel>(s => s.FileNames = fileDialog.FileNames)
                .GetResultAsync<bool>();
        }
    }

    /// <summary>
    /// Multiselect is on, but only FileName, the first selected file, reaches the view model.
    /// </summary>
    [RelayCommand]
    private async Task IdPhotoCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "证件照压缩");
        var fileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = true,
            Filter = "Image Files|*" + string.Join(";*", Format.SupportImageFormat)
        };
        System.Windows.Window? window = null;

        if (fileDialog.ShowDialog() == true)
        {
            // The first callback receives the created window and stores it in the captured local.
            // The initializer then hands that window to the view model as View, so the window
            // callback must run before the initializer, or View would be null.
            await WinTypeDialog.ShowDialog<IdPhotoCompressView, IdPhotoCompressViewModel>(win => { window = win; },
                Application.Current.MainWindow!,
                new DialogInfo()
                {
                    IsDragElement = true, MaskOpacity = 0.0, AdaptiveToOwner = false, IsLayer = false
                }, s =>
                {
                    s.ImagePath = fileDialog.FileName;
                    s.View = window!;
                }).GetResultAsync<bool>();
        }
    }

    /// <summary>
    /// Same dialog setup as IdPhotoCompressAsync, but the image comes from a drop instead of the
    /// file picker.
    /// </summary>
    [RelayCommand]
    private async Task IdPhotoDragCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "证件照拖拽压缩");
        System.Windows.Window? window = null;

        await WinTypeDialog.ShowDialog<IdPhotoCompressView, IdPhotoCompressViewModel>(win => { window = win; },
            Application.Current.MainWindow!,
            new DialogInfo
            {
                IsDragElement = true, MaskOpacity = 0.0, AdaptiveToOwner = false, IsLayer = false
            }, s =>
            {
                // A null or empty drop gives a null ImagePath, and any files after the first are
                // ignored.
                s.ImagePath = files?.FirstOrDefault();
                s.View = window!;
            }).GetResultAsync<bool>();
    }
    #endregion

    #region Video

    /// <summary>
    /// Dropped files go to the video dialog without an extension check.
    /// </summary>
    [RelayCommand]
    private async Task DragVideoCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "视频拖拽压缩");
        await Dialog.Show<VideoCompressView>("HomePage")
            .Initialize<VideoCompressViewModel>(s => s.FileNames = files)
            .GetResultAsync<bool>();
    }

    [RelayCommand]
    private async Task VideoCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "视频压缩");
        // The video extensions are listed here directly instead of coming from Format.
        var fileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = true,
            Filter = "All Files|*.mp4;*.wmv;*.avi;*.flv;*.mkv;*.mov;*.mpg;*.mpeg;*.3gp;*.vob"
        };
        if (fileDialog.ShowDialog() == true)
            await Dialog.Show<VideoCompressView>("HomePage")
                .Initialize<VideoCompressViewModel>(s => s.FileNames = fileDialog.FileNames)
                .GetResultAsync<bool>();
    }

    #endregion

    #region Pdf

    /// <summary>
    /// The VIP check comes before any work. A non-VIP user is sent to the VIP page with this
    /// command's source label, and the dropped files are discarded.
    /// </summary>
    [RelayCommand]
    private async Task DragPdfCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "Pdf拖拽压缩");
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Pdf拖拽压缩");
            return;
        }

        // Error routes plugin messages to the Growl warning below. OperationCompleted receives a
        // success flag, which chooses between the success and failure image and text on a stacked
        // notification card.
        var options = new PdfPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Pdf压缩成功" : "Pdf压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        // The files, the options, the "ZipView" string (the same token Error uses for Growl) and
        // the Pdf plugin configured in LoadedAsync go to the shared operation helper.
        await OperationUtil.FileOperateAsync(files, options, "ZipView", _pdf);
    }

    /// <summary>
    /// Browse variants ask for files before checking VIP status, so a non-VIP user first picks
    /// files and then lands on the VIP page.
    /// </summary>
    [RelayCommand]
    private async Task PdfCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "Pdf压缩");
        var fileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Pdf File|*.pdf",
            Multiselect = true
        };
        if (fileDialog.ShowDialog() == false) return;
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Pdf压缩");
            return;
        }

        var options = new PdfPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Pdf压缩成功" : "Pdf压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        await OperationUtil.FileOperateAsync(fileDialog.FileNames, options, "ZipView", _pdf);
    }
    #endregion

    #region Ppt
    /// <summary>
    /// Mirrors DragPdfCompressAsync with PptPluginOption, Ppt texts and the _ppt plugin.
    /// </summary>
    [RelayCommand]
    private async Task DragPptCompressAsync(string[] files)
    {
        Analyse.SendButtonEvent("首页", "Ppt拖拽压缩");
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Ppt拖拽压缩");
            return;
        }

        var pptOption = new PptPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Ppt压缩成功" : "Ppt压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        await OperationUtil.FileOperateAsync(files, pptOption, "ZipView", _ppt);
    }

    /// <summary>
    /// The filter is built from Format.SupportPptFormat in the same way as the decompress filter.
    /// Only an explicit true continues to the VIP check.
    /// </summary>
    [RelayCommand]
    private async Task PptCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "Ppt压缩");
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Ppt file|*" + string.Join(";*", Format.SupportPptFormat),
            Multiselect = true
        };
        if (dialog.ShowDialog() != true) return;
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Ppt压缩");
            return;
        }

        // Its callbacks are identical to those in DragPptCompressAsync; only the file source
        // differs.
        var pptOption = new PptPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Ppt压缩成功" : "Ppt压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        await OperationUtil.FileOperateAsync(dialog.FileNames, pptOption, "ZipView", _ppt);
    }
    #endregion

    #region Word
    /// <summary>
    /// Mirrors the Pdf and Ppt drag commands with WordPluginOption and the _word plugin.
    /// </summary>
    [RelayCommand]
    private async Task DragWordCompress(string[] files)
    {
        Analyse.SendButtonEvent("首页", "Word拖拽压缩");
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Word拖拽压缩");
            return;
        }

        var wordOption = new WordPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Word压缩成功" : "Word压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        await OperationUtil.FileOperateAsync(files, wordOption, "ZipView", _word);
    }

    /// <summary>
    /// The filter comes from Format.SupportDocFormat. As with the other browse commands, files are
    /// picked before the VIP check.
    /// </summary>
    [RelayCommand]
    private async Task WordCompressAsync()
    {
        Analyse.SendButtonEvent("首页", "Word压缩");
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Word file|*" + string.Join(";*", Format.SupportDocFormat),
            Multiselect = true
        };
        if (dialog.ShowDialog() != true) return;
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("首页Word压缩");
            return;
        }

        var wordOption = new WordPluginOption
        {
            Error = Error,
            OperationCompleted = b =>
            {
                CardPopup.ShowCard<NotificationView>(
                        CardAnimation.HorizontalMove, 1000.0, CardLayout.Stack)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png",
                            UriKind.RelativeOrAbsolute));
                        s.Description = b ? "Word压缩成功" : "Word压缩失败";
                    })
                    .GetResultAsync<bool>();
            }
        };
        await OperationUtil.FileOperateAsync(dialog.FileNames, wordOption, "ZipView", _word);
    }
    #endregion

    /// <summary>
    /// Shows each plugin error as a Growl warning under the "ZipView" token, so it appears in the
    /// Growl panel registered with that token. The warning waits 3 and shows a timestamp and a
    /// close button.
    /// </summary>
    private static void Error(string error)
    {
        Growl.Warning(new GrowlInfo
        {
            Message = error,
            FlowDirection = FlowDirection.RightToLeft,
            WaitTime = 3,
            ShowDateTime = true,
            ShowCloseButton = true,
            Token = "ZipView"
        });
    }
}
