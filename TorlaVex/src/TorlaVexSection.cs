/*
 * Sets up the app's shared services at start-up through one lazily created singleton.
 * InitTorlaVexAsync registers the managers, builds the app config from AppInfo and starts
 * analysis. It then sets up login and payment on AppManager.Current, finishing each step before
 * starting the next. Login setup chooses between official-account qrcode login and WxAli login
 * based on the build platform, and always adds device login. A background VIP check may later
 * switch the device login's id source.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Utils;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using Torlavex.Server;

namespace TorlaVex
{
    public class TorlaVexSection
    {
        private static readonly Lazy<TorlaVexSection> Lazy = new(() => new TorlaVexSection());

        public static TorlaVexSection Instance => Lazy.Value;

        public async Task InitTorlaVexAsync()
        {
            // 全局功能默认实现
            AppIocEx.RegisterPaymentManager<PaymentManager>(
            AppIocEx.RegisterDataManager<DataManager>(
            AppIocEx.RegisterAccountManager<AccountManager>(AppManager.Current.Ioc)));

            // 初始化配置
            InitAppConfig();

            // 埋点统计
            await AppManager.Current.InitAnalysisAsync();

            // 账户配置
            await InitLoginAsync();

            // 支付配置
            await InitPaymentAsync();

            // Assigned last, after login and payment setup have completed.
            AppManager.Current.ServiceQrcode = AppInfo.Instance.OfficialAccountImage;
        }

        // 初始化基础配置
        public void InitAppConfig()
        {
            // The model type is written out in full because, inside this namespace, the bare name
            // AppInfo resolves to TorlaVex.AppInfo, the singleton read here.
            var appConfig = new AppConfig
            {
                AppInfo = new Torlavex.Models.App.AppInfo
                {
                    AppIcon = AppInfo.Instance.ImagePath,
                    AppName = AppInfo.Instance.AppName,
                    Version = AppInfo.Instance.Version,
                    Package = AppInfo.Instance.PackageName,
                    Platform = AppInfo.Instance.Platform,
                    TorlavexApiKey = AppInfo.Instance.AppKey
                },
                ABTestConfig = new ABTestConfig
                {
                    DownloadUrl = "https://config.vendor.example/pc-config/ZIP/Experiment/YS2345.json"
                },
                // 渠道切换文件名路径
                SemInstallerNameFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TorlaVexZipInstaller/DownExeName.txt"),
                // 渠道配置接口地址
                SemApiConfigUrl = "https://config.vendor.example/pc-config/ZIP/SetupConfig/setup.json"
            };

            AppManager.Current.SetAppConfig(appConfig);
        }

        #region 数据

        private async Task InitLoginAsync()
        {
            // The platform's enum name is lower-cased and searched for "sem". ZipWindowsNoPayDu
            // has no such substring and is not among the named values, so this build takes the
            // WxAli branch.
            var isSem = AppInfo.Instance.Platform.ToString().ToLowerInvariant().Contains("sem") ||
                        AppInfo.Instance.Platform is PublishPlatform.YsgSem or PublishPlatform.ZXSem or PublishPlatform.YsgNewSem or PublishPlatform.ZXNewSem;
            if (isSem)
            {
                // Trial-code login and the WechatAppId override apply only when their flags are
                // set. With IsEnableVipTrail and all four partner flags false, only the new
                // default config remains.
                WxOfficialAccountEx.RegisterWxOfficialAccount(AppManager.Current.Account, options =>
                {
                    options.Config = new WxOfficialQrcodeLoginConfig();
                    if (AppInfo.Instance.IsEnableVipTrail)
                    {
                        TrialCodeAccountEx.EnabledVipTrial(AppManager.Current.Account);
                        options.EnabledTrialCodeLogin = true;
                    }

                    if (AppInfo.Instance.IsYsg || AppInfo.Instance.IsZx || AppInfo.Instance.IsXsj || AppInfo.Instance.IsXj)
                    {
                        options.Config.AppId = AppInfo.Instance.WechatAppId;
                    }
                });
            }
            else
            {
                WxAliAccountEx.RegisterWxAliAccount(AppManager.Current.Account);
            }

            // The callback only starts CompatibilityDeviceIdAsync on the thread pool and returns,
            // so registration does not wait for the server. The device-id function is replaced
            // later, if at all.
            TorlavexDeviceAccountEx.RegisterTorlavexDeviceAccount(AppManager.Current.Account, option => { Task.Run(async () => { await CompatibilityDeviceIdAsync(option); }); });
            WxAliAccountEx.UseWxAliAccount(AppManager.Current.Account);
            TorlavexDeviceAccountEx.EnableUsingTorlavexDeviceVipInfo(AppManager.Current.Account, false);
        }

        /// <summary>
        /// 兼容老版本的设备码，旧设备码为VIP时继续沿用。
        /// </summary>
        private async Task CompatibilityDeviceIdAsync(TorlavexDeviceAccountOptions option)
        {
            // Looks up the current device id as a "Device" login. Because of
            // ConfigureAwait(false), the rest may run on any thread. Only a successful response
            // for a VIP user replaces GenerateDeviceIdFunction; otherwise the option keeps its own
            // function.
            var user = await ServerApiHelper.LoginByIdAsync(new Torlavex.Server.Models.LoginByIdParams { OpenId = DeviceIdentifierUtil.DeviceId, LoginPlatform = "Device" }, AppManager.Current.ServerAppConfig)
                .ConfigureAwait(false);
            if (user.Success && user.Data.IsVip)
            {
                option.GenerateDeviceIdFunction = () => DeviceIdentifierUtil.DeviceId;
            }
        }

        #endregion

        #region 支付

        /// <summary>
        /// Contains no await, so the returned task is already complete when the method returns.
        /// AutoQueryQrcodePayState is called before the qrcode pay methods are registered.
        /// </summary>
        private async Task InitPaymentAsync()
        {
            AppManager.Current.Payment.AutoQueryQrcodePayState();
            PayAnalysisEx.DisabledClientPayAnalysis(AppManager.Current);

            // Payment uses WechatPayId rather than WechatAppId, and AliAppId; both are keyed by
            // PackageType.
            WxPayEx.RegisterWxQrcodePay(AppManager.Current.Payment, new WxQrcodePayConfig
            {
                AppId = AppInfo.Instance.WechatPayId
            });

            AliQrcodePayEx.RegisterAliQrcodePay(AppManager.Current.Payment, new AliQrcodePayConfig
            {
                AppId = AppInfo.Instance.AliAppId
            });
        }

        #endregion
    }
}
