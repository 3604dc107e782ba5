/*
 * Runs the main window's startup once it has loaded and handles its closing. Loading waits for the
 * init and experiment tasks, then uses experiment roles to choose the home view, window height and
 * first-run offers before navigating MainRegion. While no DisplayTime is stored, it may launch the
 * file-association tool and, on a first run, shows the user guide followed by a VIP page. Closing
 * may cancel the exit for non-VIP users; otherwise it sends "AppExit" over the RPC service.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Models;
using Common.Utils;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Win32;
using PluginCommon;
using Prism.Ioc;
using Prism.Regions;
using RpcCommon.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VipUnit.Card;
using VipUnit.Extensions;
using ViewModule.Extensions;
using ViewModule.Utils;
using ViewModule.Views;
using VipUnit.Utils;
using VipUnit.ViewModels;
using VipUnit.Views;
using TorlaVex.Stores;
using TorlaVex.Experiment;
using Torlavex.AppBase;

namespace ViewModule.ViewModels
{
    public partial class HomePageViewModel : Prism.Mvvm.BindableBase
    {
        private readonly IRegionManager _regionManager = ContainerLocator.Container.Resolve<IRegionManager>();

		[RelayCommand]
		private async Task LoadedAsync()
		{
			ApplicationInfo.Instance.Opacity = 0;

			// Each startup task is awaited only if it exists, so the experiment roles below are
			// read after both finish.
			if (ApplicationInfo.Instance.TorlaVexInitTask != null)
				await ApplicationInfo.Instance.TorlaVexInitTask;

			if (ApplicationInfo.Instance.ExperimentTask != null)
				await ApplicationInfo.Instance.ExperimentTask;
			
			// The preview handler is uninstalled only on a first run in PreviewRole "A".
			if (AppManager.Current.IsFirstRun && "A".Equals(TorlaVex.Experiment.Experiment.Instance.PreviewRole))
				PreviewUtil.UninstallPreviewHandler();

			// HomePageRole "A" picks ZipView at height 610; any other role picks
			// ColorfulHomePageView at 650.
			var isA = TorlaVex.Experiment.Experiment.Instance.HomePageRole.Equals("A");
			ApplicationInfo.Instance.MainViewName = isA ? "ZipView" : "ColorfulHomePageView";

			var vm = isA ? ContainerLocator.Container.Resolve<ZipViewModel>() : ContainerLocator.Container.Resolve<ColorfulHomePageViewModel>();
			
			vm.ShowBanner = !AppManager.Current.Account.User.IsVip;
			// The banner flag is recomputed on each account change, so it hides once the user
			// becomes VIP.
			AppManager.Current.Account.UserChanged += (b, c) => { vm.ShowBanner = !AppManager.Current.Account.User.IsVip; };

			var win = Application.Current.MainWindow;
			if (null != win)
			{
				win.Height = isA ? 610 : 650;
				win.WindowStartupLocation = WindowStartupLocation.Manual;
				win.SetCenterScreen();
			}
			_regionManager?.RequestNavigate("MainRegion", ApplicationInfo.Instance.MainViewName);

			// This block runs only while the stored DisplayTime equals DateTime.MinValue.
			if (LocalStore.Instance.Get<DateTime>("DisplayTime") == DateTime.MinValue)
			{
				//弹出其他软件关联设置界面
				var appSettingInfo = ContainerLocator.Container.Resolve<AppSettingInfo>();
				if (!appSettingInfo.IsAssociated)
				{
					try
					{
						// Launches FileAssociationManager.exe from the entry assembly's folder
						// with "ShowAssociation"; a failed start is only written to the console
						// and loading continues.
						ProcessStartInfo processStartInfo = new ProcessStartInfo()
						{
							FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location), "FileAssociationManager.exe"),
							Arguments = "ShowAssociation",
							CreateNoWindow = true,
							UseShellExecute = true,
						};
						var process = new Process()
						{
							StartInfo = processStartInfo
						};
						process.Start();
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
					}
				}


				if (AppManager.Current.IsFirstRun)
				{
					// The VIP offer waits until the guide dialog has closed.
					await WinTypeDialog
							 .ShowDialog<UserGuideView>(null,
											   Application.Current.MainWindow,
											   new DialogInfo
											   {
												   MaskOpacity = 0.3,
												   IsDragElement = true
											   })
							 .GetResultAsync<bool>();


					// FirstRunVipRole "A" gets the video VIP page; any other value gets the
					// default VIP page.
					if ("A".Equals(TorlaVex.Experiment.Experiment.Instance.FirstRunVipRole))
						VipUtil.OpenVip<VideoVipPageView, VideoVipPageViewModel>("首页视频弹窗", System.Windows.Application.Current.MainWindow);
					else
						VipUtil.OpenVip("程序首次运行vip弹窗");
				}
			}

			AppManager.Current.Payment.RegisterGoodsWindow<VipPageView, VipPageViewModel>();
		}

        [RelayCommand]
        private void ShowDevWindow()
        {
            AppManager.Current.OpenDevWindow();
        }

        [RelayCommand]
        private void Closing(CancelEventArgs e)
        {
            try
            {
                if (!Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
                {
                    // When the retention dialog reports true, the close is cancelled and "AppExit"
                    // is not sent.
                    if (VipUtil.OpenVip<AppExitView, AppExitViewModel>("程序退出挽留"))
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // The send is not awaited, and any exception here is swallowed so the window can
                // still close.
                ContainerLocator.Container.Resolve<IRpcService>()?.SendAsync("AppExit");
            }
            catch
            {
            }
        }
    }
}
