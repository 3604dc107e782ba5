/*
 * Runs archive and plugin operations behind a modal progress dialog, and prompts for archive
 * passwords. The second FileOperateAsync overload, CompressAsync and DeCompressAsync share one
 * flow. If no trials are left and the user is not VIP, they open the VIP page and stop. Otherwise
 * they fill an options object with analytics, error and completion-card callbacks, then start the
 * work inside the ProgressView initializer so the token source and progress sink are wired first.
 * When the dialog closes, one trial is used up and the process exits unless a fully opaque
 * HomePageView is open. Password prompts are built on the UI thread, and the typed text comes back
 * through a TaskCompletionSource.
 */
using Common.Enums;
using Common.Models;
using Common.Utils;
using Torlavex.AppBase;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using HandyControl.Tools.Extension;
using Prism.Ioc;
using VipUnit.Card;
using VipUnit.Enums;
using VipUnit.Extensions;
using CardLayout = VipUnit.Enums.CardLayout;
using ViewModule.Enums;
using ViewModule.ViewModels;
using ViewModule.Views;
using PluginCommon.Options;
using ViewModule.Structures;
using ViewModule.Models;
using ViewModule.Extensions;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;
using ViewModule.Plugin;
using Dialog = HandyControl.Controls.Dialog;
using VipUnit.Utils;

namespace ViewModule.Utils
{
    /// <summary>
    /// 操作通用类
    /// </summary>
    public static class OperationUtil
    {
        /// <summary>模拟执行</summary>
        /// <param name="files">文件</param>
        /// <param name="option">操作类型</param>
        /// <param name="token">弹窗唯一标识</param>
        /// <param name="plugin">插件</param>
        /// <returns></returns>
        public static async Task FileOperateAsync<T>(string[] files, T option, string token, IPlugin plugin) where T : BasePluginOption, new()
        {
            // A null option is replaced by a fresh T, which the new() constraint allows;
            // SourcePaths is then overwritten with files whatever the caller set.
            option ??= new T();
            option.SourcePaths = files;
            // The payload is cast with 'as', so a payload that is not CustomEventData reaches
            // SendEvent as null.
            option.SendBurialPoint = p => AppManager.Current.Analysis.SendEvent(p as Torlavex.Analysis.Models.CustomEventData);
            // Dialog.Show and the view model touch WPF objects, so this work is queued on the UI
            // thread through the dispatcher; the returned task is awaited too, so this ends when
            // the dialog's operation does.
            await await Application.Current.Dispatcher.InvokeAsync(new Func<Task>(async () =>
            {
                // The token picks which dialog host ProgressView is shown in.
                var dialog = Dialog.Show<ProgressView>(token);
                // GetResultAsync waits for the dialog's bool result, so the outer task ends when
                // the dialog closes; the bool itself is discarded.
                await dialog.Initialize<ProgressViewModel>(s =>
                {
                    // Sharing the token source lets a cancel in the dialog reach the plugin; the
                    // progress sink has to be assigned before ExecuteAsync starts.
                    s.TokenSource = option.TokenSource;
                    option.Progress = s.Progress;
                    if (option is SimulationPluginOption simulationOption)
                        simulationOption.OperatingItem = desc => s.SetTitle($"正在压缩文件-【{desc}】");
                    // The plugin starts here, after all wiring, and the view model keeps the
                    // running task.
                    s.Task = plugin.ExecuteAsync(option);
                }).GetResultAsync<bool>();
            }));
        }

        /// <summary>执行插件操作</summary>
        /// <param name="files">文件</param>
        /// <param name="plugin">插件</param>
        /// <param name="option">选项</param>
        /// <param name="opacity">遮罩透明度</param>
        /// <param name="vipSource">vip来源</param>
        /// <param name="error">错误事件</param>
        /// <param name="owner">所属窗口</param>
        /// <returns></returns>
        public static async Task FileOperateAsync<T>(string[] files, IPlugin plugin, T option = default, double opacity = 0.1, string vipSource = null, Action<string> error = null, Window owner = null) where T : BasePluginOption, new()
        {
            option ??= new T();
            option.SourcePaths = files;
            option.Error = error;
            option.SendBurialPoint = p => AppManager.Current.Analysis.SendEvent(p as Torlavex.Analysis.Models.CustomEventData);
            // The completion callback picks the success or failure image and text from its flag;
            // the card's result is requested but not awaited.
            option.OperationCompleted = b =>
                CardPopup.ShowCard<NotificationView>(CardAnimation.HorizontalMove, 1000d, CardLayout.Stack, 0, null, null, false)
                    .Initialize<NotificationViewModel>(s =>
                    {
                        s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png", UriKind.RelativeOrAbsolute));
                        s.Description = b ? "压缩成功" : "压缩失败";
                    })
                    .GetResultAsync<bool>();

            // Trial gate: with TrailCount 0 a non-VIP user is sent to the VIP page with vipSource
            // and nothing runs, while a VIP user goes on.
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount == 0 && !AppManager.Current.Account.User.IsVip)
            {
                VipUtil.OpenVip(vipSource);
                return;
            }

            // The dialog is modal to owner, uses the given mask opacity (0.1 by default), can be
            // dragged and fits itself to the owner.
            await WinTypeDialog.ShowDialog<ProgressView, ProgressViewModel>(null, owner, new DialogInfo
                {
                    MaskOpacity = opacity,
                    IsDragElement = true,
                    AdaptiveToOwner = true
                }, model =>
                {
                    model.TokenSource = option.TokenSource;
                    option.Progress = model.Progress;
                    if (option is SimulationPluginOption simulationOption)
                        simulationOption.OperatingItem = desc => model.SetTitle($"正在压缩文件-【{desc}】");
                    model.Task = plugin.ExecuteAsync(option);
                })
                .GetResultAsync<bool>();

            //减少使用次数
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount > 0)
                TorlaVex.Experiment.Experiment.Instance.TrailCount--;

            // The int cast truncates, so Opacity 0.6 counts as 0 and only a fully shown
            // HomePageView keeps the process alive; otherwise Environment.Exit ends the app after
            // the work.
            if (!WindowUtil.IsOpenWindow<HomePageView>(p => (int)p.Opacity == 1))
                Environment.Exit(0);
        }
        #region 压缩

        /// <summary>异步资源压缩</summary>
        /// <param name="files">文件组</param>
        /// <param name="output">输出目录</param>
        /// <param name="format">压缩格式</param>
        /// <param name="pwd">压缩密码</param>
        /// <param name="size">分卷压缩大小</param>
        /// <param name="unit">分卷单位</param>
        /// <param name="compressLevel">压缩级别</param>
        /// <param name="error">错误事件</param>
        /// <param name="mode">操作模式</param>
        /// <param name="opacity">遮罩透明度</param>
        /// <param name="vipSource">vip来源</param>
        /// <returns></returns>
        public static async Task CompressAsync(string[] files, string output, CompressFormat format = null,
            string pwd = null, VolumeUnit size = null, VolumeUnit unit = null, CompressLevel compressLevel = null,
            Action<string> error = null, OperationMode? mode = OperationMode.CompressNow, double opacity = 0.1,
            string vipSource = null)
        {
            //判断是否可进行压缩
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount == 0 && !AppManager.Current.Account.User.IsVip)
            {
                // The same trial gate as FileOperateAsync: out of trials and not VIP means the VIP
                // page and an early return.
                VipUtil.OpenVip(vipSource);
                return;
            }

            // Defaults: zip format, the first VolumeSize preset's Description (null if that list
            // is empty) and the VolumeUnit preset at index 2, which needs at least three entries.
            var options = new CompressionOptions
            {
                SourceNames = files,
                Output = output,
                CompressFormat = format ?? new CompressFormat { Name = "zip" },
                VolumeSize = (size ?? CompressParam.Instance.VolumeSize.FirstOrDefault())?.Description,
                VolumeUnit = unit ?? CompressParam.Instance.VolumeUnit[2],
                OperationMode = mode,
                Password = pwd,
                CompressLevel = compressLevel,
                SendBurialPoint = AppManager.Current.Analysis.SendEvent,
                Exception = AppManager.Current.Analysis.SendExceptionEvent,
                Error = error,
                OperationCompleted = b =>
                    CardPopup.ShowCard<NotificationView>(CardAnimation.HorizontalMove, 1000d, CardLayout.Stack, 0, null, null, false)
                        .Initialize<NotificationViewModel>(s =>
                        {
                            s.BitmapImage = new BitmapImage(new Uri(b ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png", UriKind.RelativeOrAbsolute));
                            s.Description = b ? "文件压缩成功" : "文件压缩失败";
                        })
                        .GetResultAsync<bool>(),
            };

            // The compressor comes from the Prism container, and the factory passed to
            // ConfigureOptions ignores its input and returns this options object.
            var compress = ContainerLocator.Container.Resolve<ICompressor<CompressionOptions>>();
            compress.ConfigureOptions(_ => options);

            // Here the dialog is owned by the main window and is neither draggable nor
            // owner-adaptive.
            await WinTypeDialog.ShowDialog<ProgressView, ProgressViewModel>(null, Application.Current.MainWindow, new DialogInfo
                {
                    MaskOpacity = opacity
                }, s =>
                {
                    //修改为业务进度条
                    s.IsSimple = false;
                    s.Options = options;
                    s.TokenSource = options.CancellationTokenSource;
                    options.Progress = s.Progress;
                    // Compress runs on the thread pool so the UI thread stays free to draw
                    // progress.
                    s.Task = Task.Run(compress.Compress);
                })
                .GetResultAsync<bool>();

            //减少使用次数
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount > 0)
                TorlaVex.Experiment.Experiment.Instance.TrailCount--;

            // The trial count has already dropped by one if it was positive, whatever the outcome
            // or VIP status; then the same opacity check decides whether the process exits.
            if (!WindowUtil.IsOpenWindow<HomePageView>(p => (int)p.Opacity == 1))
                Environment.Exit(0);
        }
        #endregion
        #region 解压

        /// <summary>解压</summary>
        /// <param name="files"></param>
        /// <param name="output"></param>
        /// <param name="mode"></param>
        /// <param name="decompressor"></param>
        /// <param name="error"></param>
        /// <param name="validateResult"></param>
        /// <param name="token"></param>
        /// <param name="opacity"></param>
        /// <param name="vipSource"></param>
        /// <returns></returns>
        public static async Task DeCompressAsync(string[] files, string output = null,
            OperationMode? mode = OperationMode.UnzipNow,
            IDecompressor<DeCompressionOptions> decompressor = null, Action<string> error = null,
            Action<bool> validateResult = null,
            string token = "FilePreviewerView",
            double opacity = 0.1, string vipSource = null)
        {
            //判断是否可以操作
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount == 0 && !AppManager.Current.Account.User.IsVip)
            {
                // Out of trials and not VIP: open the VIP page and skip the extraction.
                VipUtil.OpenVip(vipSource);
                return;
            }
            // Captured by the password callbacks; it stays null until the first password dialog
            // builds its view model.
            PasswordViewModel model = null;
            var options = new DeCompressionOptions
            {
                OperationMode = mode,
                Output = output,
                SourceNames = files,
                SendBurialPoint = AppManager.Current.Analysis.SendEvent,
                Error = error,
                Exception = AppManager.Current.Analysis.SendExceptionEvent,

                ValidatePassword = async count =>
                {
                    // ValidatePassword ignores the attempt count and shows a fresh password dialog
                    // on each call.
                    var result = new TaskCompletionSource<string>();
                    // Awaiting BeginInvoke only waits until the async delegate returns its Task,
                    // not until the dialog closes, so the typed password comes back through the
                    // TaskCompletionSource.
                    await Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () =>
                    {
                        var data = await WinTypeDialog.ShowDialog<PasswordView, PasswordViewModel>(null, Application.Current.MainWindow, new DialogInfo
                        {
                            MaskOpacity = 0.1
                        }, s => model = s).GetResultAsync<string>();
                        // TrySetResult rather than SetResult, so a second completion does not
                        // throw.
                        result.TrySetResult(data);
                    }));
                    return await result.Task;
                },
                ValidateResult = type =>
                {
                    // If the extractor reports a result before any prompt was shown, there is no
                    // dialog to tip and the report is dropped.
                    if (model is null) return;

                    switch (type)
                    {
                        case PasswordValidateType.Ok:
                            break;

                        case PasswordValidateType.Error:
                            // A wrong password only shows a tip on the host named by token; Ok and
                            // any other value do nothing here.
                            model.Tip("密码错误", token);
                            break;
                    }
                },
                OperationCompleted = status =>
                {
                    // The caller's callback gets the overall status before the notification card
                    // is shown.
                    validateResult?.Invoke(status);
                    CardPopup.ShowCard<NotificationView>(CardAnimation.HorizontalMove, 1000d, CardLayout.Stack, 0, null, null, false)
                        .Initialize<NotificationViewModel>(s =>
                        {
                            s.BitmapImage = new BitmapImage(new Uri(status ? "../Images/Notification/操作成功.png" : "../Images/Notification/失败.png", UriKind.RelativeOrAbsolute));
                            s.Description = status ? "文件解压成功" : "文件解压失败";
                        })
                        .GetResultAsync<bool>();
                },
                IsExplore = ContainerLocator.Container.Resolve<AppSettingInfo>().IsExplore
            };
            //使用传递或者使用默认ioc注册的解压器
            var decompress = decompressor ?? ContainerLocator.Container.Resolve<IDecompressor<DeCompressionOptions>>();
            // Either the passed decompressor or the registered one is set up with this same
            // options object.
            decompress.ConfigureOptions(_ => options);
            // Draggable but not owner-adaptive, unlike the plugin overload.
            await WinTypeDialog.ShowDialog<ProgressView, ProgressViewModel>(null, Application.Current.MainWindow, new DialogInfo
                {
                    MaskOpacity = opacity,
                    IsDragElement = true
                }, s =>
                {
                    s.TokenSource = options.CancellationTokenSource;
                    s.Options = options;
                    s.IsSimple = false;
                    options.Progress = s.Progress;
                    // The token source, options, detailed mode and progress sink are all set
                    // before Decompress is queued on the thread pool.
                    s.Task = Task.Run(decompress.Decompress);
                })
                .GetResultAsync<bool>();
            //减少使用次数
            if (TorlaVex.Experiment.Experiment.Instance.TrailCount > 0)
                TorlaVex.Experiment.Experiment.Instance.TrailCount--;

            // One trial is used if any are left, then the process exits unless a fully opaque
            // HomePageView is open.
            if (!WindowUtil.IsOpenWindow<HomePageView>(p => (int)p.Opacity == 1))
                Environment.Exit(0);
        }

        /// <summary>尝试获取解压包密码</summary>
        /// <param name="file">解压包</param>
        /// <returns></returns>
        public static async ValueTask<bool> TryGetArchivePassword(ArchiveFile file)
        {
            // The result is whatever the archive's own TryGetArchivePassword returns; each prompt
            // opens the same password dialog as DeCompressAsync.
            return await file.TryGetArchivePassword(async count =>
            {
                var result = new TaskCompletionSource<string>();
                await Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () =>
                {
                    // The initializer is empty, so no view model is kept and a wrong password gets
                    // no tip here.
                    var data = await WinTypeDialog.ShowDialog<PasswordView, PasswordViewModel>(null, Application.Current.MainWindow, new DialogInfo
                    {
                        MaskOpacity = 0.1
                    }, s =>
                    {
                    }).GetResultAsync<string>();
                    result.TrySetResult(data);
                }));
                return await result.Task;
            });
        }

        /// <summary>尝试加载解压包的入口文件</summary>
        /// <param name="archiveFile">解压包</param>
        /// <param name="validateResult">验证密码结果信息</param>
        /// <param name="token">token</param>
        /// <returns></returns>
        public static async ValueTask<bool> TryLoadArchiveItemsAsync(ArchiveFile archiveFile,
            Action<bool> validateResult = null, string token = "FilePreviewerView")
        {
            // Set by the prompt callback below and read by the validation callback to place the
            // wrong-password tip.
            PasswordViewModel model = null;
            // Ok invokes validateResult with true. Error shows a tip and skips the callback.
            // Any other value gives false. If no prompt was ever shown, the callback is not
            // invoked at all.
            return await archiveFile.TryLoadArchiveItems(async count =>
            {
                // The same dispatcher and TaskCompletionSource pattern as DeCompressAsync, so each
                // prompt waits for the dialog's typed text.
                var result = new TaskCompletionSource<string>();
                await Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () =>
                {
                    var data = await WinTypeDialog.ShowDialog<PasswordView, PasswordViewModel>(null, Application.Current.MainWindow, new DialogInfo
                    {
                        MaskOpacity = 0.1
                    }, s => model = s).GetResultAsync<string>();
                    result.TrySetResult(data);
                }));
                return await result.Task;
            }, type =>
             {
                 if (model is null) return;

                 switch (type)
                 {
                     case PasswordValidateType.Ok:
                         break;

                     case PasswordValidateType.Error:
                         // 'return' rather than 'break' skips the validateResult call after a
                         // wrong password.
                         model.Tip("密码错误", token);
                         return;
                 }
                 validateResult?.Invoke(type == PasswordValidateType.Ok);
             }, null);
        }
        #endregion
    }
}
