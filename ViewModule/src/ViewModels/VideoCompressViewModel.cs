/*
 * Collects video compression settings and passes them to the plugin registered under "Video". The
 * constructor turns the bitrate and resolution enums into display lists built from their
 * Description attributes. Operate first checks VIP status, then builds a VideoPluginOption from
 * these settings and the inherited TargetFolder and FileNames. It shows a progress dialog that
 * shares the option's token source and progress reporter with the running plugin, and closes the
 * view once that dialog returns. Plugin errors appear as growl warnings under the same
 * "VideoCompressView" token the progress dialog uses.
 */
using PluginCommon.Enums;
using PluginCommon.Extensions;
using PluginCommon.Options;
using ViewModule.Views;
using VipUnit.Utils;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using CommunityToolkit.Mvvm.Input;
using TorlaVex;
using Torlavex.AppBase;
using Prism.Ioc;
using ViewModule.Extensions;
using VipUnit.Enums;
using VipUnit.Extensions;
using ViewModule.Enums;
using ViewModule.Models;

namespace ViewModule.ViewModels;

public partial class VideoCompressViewModel : OperationBaseViewModel
{
    /// <summary>
    /// Resolved by registration name once per view model instance, when the instance is created.
    /// </summary>
    private readonly Plugin.IPlugin _plugin = ContainerLocator.Container.Resolve<Plugin.IPlugin>("Video");

    public VideoCompressViewModel()
    {
        // Each enum value is paired with the text of its Description attribute, so the list holds
        // one item per declared value, in declaration order.
        BitrateModes = Enum.GetValues(typeof(BitrateMode)).Cast<BitrateMode>().Select(p => new EnumDisplayItem<BitrateMode, string>()
        {
            Value = p,
            Display = p.GetCustomAttribute<string, DescriptionAttribute>(x => x.Description)
        }).ToList();

        Resolutions = Enum.GetValues(typeof(ResolutionMode)).Cast<ResolutionMode>().Select(p => new EnumDisplayItem<ResolutionMode, string>()
        {
            Value = p,
            Display = p.GetCustomAttribute<string, DescriptionAttribute>(x => x.Description)
        }).ToList();
    }

    /// <summary>
    /// 码率模式
    /// </summary>
    public List<EnumDisplayItem<BitrateMode, string>> BitrateModes { get; set; }

    private BitrateMode _bitrateMode;

    public BitrateMode BitrateMode
    {
        get { return _bitrateMode; }
        set { SetProperty(ref _bitrateMode, value); }
    }

    /// <summary>
    /// 分辨率
    /// </summary>
    public List<EnumDisplayItem<ResolutionMode, string>> Resolutions { get; set; }

    private ResolutionMode _resolutionMode;

    public ResolutionMode ResolutionMode
    {
        get { return _resolutionMode; }
        set { SetProperty(ref _resolutionMode, value); }
    }

    /// <summary>
    /// 视频优先级
    /// </summary>
    public VideoPriority Priority { get; set; } = VideoPriority.无;

    /// <summary>
    /// 视频格式
    /// </summary>
    public VideoFormat VideoFormat { get; set; } = VideoFormat.MP4;

    /// <summary>
    /// VideoFormat and Priority are auto-properties that raise no change notification, so bindings
    /// are not refreshed when these commands set them.
    /// </summary>
    [RelayCommand]
    private void VideoFormatChanged(VideoFormat format)
    {
        VideoFormat = format;
    }

    [RelayCommand]
    private void VideoPriorityChanged(VideoPriority priority)
    {
        Priority = priority;
    }

    public override async Task Operate()
    {
        TorlaVex.Utils.Analyse.SendButtonEvent("视频压缩", "立即压缩");
        // The analytics event above is sent whether or not the user is VIP. Non-VIP users only get
        // the VIP prompt, and no compression starts.
        if (!AppManager.Current.Account.User.IsVip)
        {
            VipUtil.OpenVip("视频压缩-立即压缩");
            return;
        }

        // A resolution of 无 is sent as 标清, so the plugin never receives 无 from here.
        var option = new VideoPluginOption
        {
            Output = TargetFolder!,
            Resolution = ResolutionMode == ResolutionMode.无 ? ResolutionMode.标清 : ResolutionMode,
            BitrateMode = BitrateMode,
            Format = VideoFormat,
            SourcePaths = FileNames!,
            VideoPriority = Priority,
            Error = Error,
            SendBurialPoint = p => AppManager.Current.Analysis.SendEvent(p as Torlavex.Analysis.Models.CustomEventData),
            Exception = AppManager.Current.Analysis.SendExceptionEvent,
            OperationCompleted = status =>
            {
                // Only a true status shows the success card. A false status produces no
                // notification in this callback.
                if (status)
                {
                    CardPopup.ShowCard<NotificationView>(CardAnimation.HorizontalMove, 1000).Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Images/Notification/操作成功.png", UriKind.RelativeOrAbsolute));
                        s.Description = "视频压缩成功";
                    }).GetResultAsync<bool>();
                }
            }
        };

        // The plugin's configuration is reassigned before every run. It is null when PluginConfig
        // is null.
        _plugin.PluginInfos = ApplicationInfo.Instance.PluginConfig?.Video;

        await Dialog.Show<ProgressView>("VideoCompressView").Initialize<ProgressViewModel>(s =>
        {
            // These steps run before ExecuteAsync starts. The dialog gets the option's token
            // source, and the option reports into the dialog's Progress.
            s.TokenSource = option.TokenSource;

            option.Progress = s.Progress;

            s.Task = _plugin.ExecuteAsync(option);

        }).GetResultAsync<bool>();

        // Runs after the progress dialog returns, whatever its result.
        CloseAction?.Invoke();
    }

    private void Error(string error) => Growl.Warning(new GrowlInfo
    {
        Message = error,
        FlowDirection = FlowDirection.RightToLeft,
        WaitTime = 3,
        ShowDateTime = true,
        ShowCloseButton = true,
        Token = "VideoCompressView",
    });
}
