/*
 * Runs the image-compression screen: it collects the mode, the output format, a rate, a pixel size
 * or a target size, and turns them into compression options when the user starts. Operate goes
 * through three gates in order: an analytics event, a VIP check and parameter validation. It then
 * hands the options to the compressor and waits while a progress dialog runs the compression.
 * Afterwards it can reveal the output files in the file explorer, and it closes the view.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Models;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Prism.Ioc;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using VipUnit.Enums;
using VipUnit.Extensions;
using ViewModule.Enums;
using ViewModule.Extensions;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;
using ViewModule.Utils;
using ViewModule.Views;
using VipUnit.Utils;
using Application = System.Windows.Application;

namespace ViewModule.ViewModels
{
    public partial class ImageCompressViewModel : OperationBaseViewModel
    {
        /// <summary>
        /// Both this field and the settings field are resolved from the Prism container when the
        /// view model is constructed, so the container must already be set up by then.
        /// </summary>
        private readonly ICompressor<ImageCompressionOptions> _compressor = ContainerLocator.Container.Resolve<ICompressor<ImageCompressionOptions>>();
        private ImageCompressMode _compressMode = ImageCompressMode.SmartCompression;
        private double _compressRate;
        private uint? _imageWidth;
        private uint? _imageHeight;
        private readonly AppSettingInfo _appSettingInfo = ContainerLocator.Container.Resolve<AppSettingInfo>();
        private ImageFormat _imageFormat = ImageFormat.Jpg;
        private uint? _specifySize;

        public ImageCompressMode CompressMode
        {
            get => _compressMode;
            set => SetProperty(ref _compressMode, value);
        }

        public ImageFormat ImageFormat
        {
            get => _imageFormat;
            set => SetProperty(ref _imageFormat, value);
        }

        public double CompressRate
        {
            get => _compressRate;
            set => SetProperty(ref _compressRate, value);
        }

        public uint? ImageWidth
        {
            get => _imageWidth;
            set => SetProperty(ref _imageWidth, value);
        }

        public uint? ImageHeight
        {
            get => _imageHeight;
            set => SetProperty(ref _imageHeight, value);
        }

        public uint? SpecifySize
        {
            get => _specifySize;
            set => SetProperty(ref _specifySize, value);
        }

        [RelayCommand]
        private void CompressFormatChanged(ImageCompressMode mode)
        {
            CompressMode = mode;
        }

        [RelayCommand]
        private void FormatChanged(ImageFormat format)
        {
            ImageFormat = format;
        }

        private bool ValidateParam()
        {
            // && binds tighter than ||, so each size check applies only in its own mode; other
            // modes always pass. An empty field counts as 0.
            if (CompressMode == ImageCompressMode.SpecifySize && (SpecifySize ?? 0) == 0 || CompressMode == ImageCompressMode.SpecifyPixels && (ImageHeight * ImageWidth ?? 0) == 0)
            {
                Growl.Warning(new GrowlInfo
                {
                    Message = "大小不能为空或者0",
                    WaitTime = 3,
                    ShowCloseButton = true,
                    ShowDateTime = true,
                    FlowDirection = System.Windows.FlowDirection.RightToLeft
                });
                return false;
            }
            return true;
        }

        public override async Task Operate()
        {
            //商业操作埋点
            TorlaVex.Utils.Analyse.SendButtonEvent("图片压缩", "立即压缩");
            // Non-VIP users are sent to the VIP page and stop here, before validation, so they
            // never see the size warning.
            if (!AppManager.Current.Account.User.IsVip)
            {
                VipUtil.OpenVip("图片压缩-立即压缩");
                return;
            }
            if (!ValidateParam())
            {
                return;
            }
            // CompressRate is kept as a percentage and converted to a fraction, e.g. 75 becomes a
            // Ratio of 0.75.
            var options = new ImageCompressionOptions()
            {
                CompressMode = CompressMode,
                ImageFormat = ImageFormat,
                Width = ImageWidth,
                Height = ImageHeight,
                Ratio = CompressRate / 100,
                Output = TargetFolder,
                SourceNames = FileNames,
                Value = SpecifySize,
                OperationMode = OperationMode.ImageCompress,
                SendBurialPoint = AppManager.Current.Analysis.SendEvent,
                Exception = AppManager.Current.Analysis.SendExceptionEvent,
                OperationCompleted = b =>
                {
                    // Only success is reported here; on a false result no notification is shown
                    // from this callback.
                    if (b)
                    {
                        CardPopup.ShowCard<NotificationView>(CardAnimation.HorizontalMove, 1000).Initialize<NotificationViewModel>(s =>
                        {
                            s.BitmapImage = new(new Uri("../Images/Notification/操作成功.png", UriKind.RelativeOrAbsolute));
                            s.Description = "图片压缩成功";
                        }).GetResultAsync<bool>();
                    }
                }
            };
            // The compressor is handed this same options instance, and SuccessNames is read back
            // from it after the dialog closes.
            _compressor.ConfigureOptions(_ => options);
            // The dialog's own view model awaits the task given to it and closes when that task
            // finishes, so this await ends after compression has completed, failed or been
            // cancelled.
            await Dialog.Show<ProgressView>("ImageCompressView").Initialize<ProgressViewModel>(dialog =>
            {
                dialog.TokenSource = options.CancellationTokenSource;
                dialog.Options = options;
                // Task.Run starts compression on the thread pool as soon as this initializer runs,
                // not when the dialog finishes loading.
                dialog.Task = Task.Run(_compressor.Compress);
            }).GetResultAsync<bool>();
            // 文件浏览器打开
            if (_appSettingInfo.IsExplore && options.SuccessNames?.Any() == true)
            {
                FileUtil.FocusFiles(options.SuccessNames?.ToArray());
            }
            // The view closes whatever the outcome.
            CloseAction?.Invoke();
        }
    }
}
