/*
 * Holds this build's fixed identity and per-brand settings in one lazily created singleton. Most
 * values come from two separate selectors. The public PackageType field picks the package name,
 * app key and payment ids. The IsYsg, IsZx, IsXsj and IsXj flags pick the links, publisher,
 * website and contact QR code. All four flags return false, so every flag-keyed property returns
 * its default branch. TorlaVexSection copies these values into the app config, and LocalStore uses
 * PackageName and Platform to name its folder.
 */
using System;
using Torlavex.Models.App;
using TorlaVex.Enums;

namespace TorlaVex
{
    public class AppInfo
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default mode is thread-safe, so the constructor runs once even
        /// when several threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<AppInfo> Lazy = new(() => new AppInfo());
        public static AppInfo Instance => Lazy.Value;

        public string Version => System.Reflection.Assembly.GetEntryAssembly().GetName().Version?.ToString();

        public bool IsEnableVipTrail => false;

        public bool IsZx => false;

        public bool IsXsj => false;

        public bool IsXj => false;

        public bool IsYsg => false;

        /// <summary>
        /// Platform is fixed at ZipWindowsNoPayDu, which is in none of the four lists, so this is
        /// false. It becomes true only if Platform returns one of the listed aggregate-pay values.
        /// </summary>
        public bool IsAggregatePay => Platform is PublishPlatform.XjAggregatePay or PublishPlatform.YgwAggregatePay or PublishPlatform.TorlaVexAggregatePayDu ||
                                      Platform is PublishPlatform.YsgAggregatePay or PublishPlatform.YsgAggregateAndCompanyPayDu or PublishPlatform.ZxAggregatePay ||
                                      Platform is PublishPlatform.ScrollAggregatePay or PublishPlatform.ScrollAggregateCompanyPayDu or PublishPlatform.UosAggregatePay ||
                                      Platform is PublishPlatform.TorlaVexAggregatePay or PublishPlatform.ThomasAggregatePay;

        /// <summary>
        /// Besides IsAggregatePay, this value feeds the app config, the LocalStore folder name and
        /// the "sem" login check. Changing it therefore also changes where local data is stored.
        /// </summary>
        public PublishPlatform Platform => PublishPlatform.ZipWindowsNoPayDu;

        public bool IsUwp => false;

        public bool IsEvritra => false;

        public bool IsQihuJointVIP => false;

        /// <summary>
        /// Unlike the other settings this one is settable. InitTorlaVexAsync passes it on as the
        /// app icon.
        /// </summary>
        public string ImagePath { get; set; }  = "/Common;component/ico/qhsem_4301.ico";
     
        public bool ShowDouBao => false;

        public bool ShowOrderCenter => false;

        public bool ShowVipRetain => true;

        /// <summary>
        /// Looked up in the language resources on every read, so it follows the current language
        /// rather than a cached value.
        /// </summary>
        public string AppName => Languages.Language.Instance.GetResourceValue("Title");

        public string PackageName
        {
            get
            {
                // Both Ysg package types share one name. Any type not listed, including the
                // default TorlaVexWithDefaultPay, gets the last branch. LocalStore fixes its
                // folder from this value on first access, so a later change of PackageType does
                // not move that folder.
                return PackageType switch
                {
                    PackageType.YsgWithDefaultPay or PackageType.YsgWithYsgPay => "windows.garvivio.unzip",
                    PackageType.ZxPay => "windows.daltero.unzip.pro",
                    PackageType.XsjPay => "windows.zennovel.unzip.xsj",
                    PackageType.XjPay => "windows.23.velroria.unzip.5",
                    _ => "windows.torlavex.unzip"
                };
            }
        }

        /// <summary>
        /// Sent to the app config as TorlavexApiKey.
        /// </summary>
        public string AppKey
        {
            get
            {
                // Uses the same grouping as PackageName: both Ysg types share one key, and
                // unlisted types use the last branch.
                return PackageType switch
                {
                    PackageType.YsgWithDefaultPay or PackageType.YsgWithYsgPay => "<YSG_APP_KEY>",
                    PackageType.ZxPay => "<ZX_APP_KEY>",
                    PackageType.XsjPay => "<XSJ_APP_KEY>",
                    PackageType.XjPay => "<XJ_APP_KEY>",
                    _ => "<APP_KEY>"
                };
            }
        }

        public string AliAppId
        {
            get
            {
                // Only YsgWithYsgPay has its own id. YsgWithDefaultPay and every other type fall
                // through to the shared default.
                return PackageType switch
                {
                    PackageType.YsgWithYsgPay => "<YSG_ALI_APP_ID>",
                    _ => "<ALI_APP_ID>"
                };
            }
        }

        public string WechatAppId
        {
            get
            {
                // Used for login only in the sem branch of InitLoginAsync, and only when one of
                // the four partner flags is set.
                return PackageType switch
                {
                    PackageType.YsgWithYsgPay => "<YSG_WECHAT_APP_ID>",
                    PackageType.ZxPay => "<ZX_WECHAT_APP_ID>",
                    PackageType.XjPay => "<XJ_WECHAT_APP_ID>",
                    _ => "<WECHAT_APP_ID>"
                };
            }
        }

        public string WechatPayId
        {
            get
            {
                // Used for qrcode payment in InitPaymentAsync, separately from WechatAppId. For
                // YsgWithYsgPay and XjPay it returns the same value as WechatAppId. ZxPay, which
                // has its own WechatAppId, falls through to the default here.
                return PackageType switch
                {
                    PackageType.YsgWithYsgPay => "<YSG_WECHAT_APP_ID>",
                    PackageType.XjPay => "<XJ_WECHAT_APP_ID>",
                    _ => "<WECHAT_PAY_APP_ID>"
                };
            }
        }

        public string WechatPayMchId
        {
            get
            {
                // As with WechatSecret, only YsgWithYsgPay gets its own value, and every other
                // package type uses the default.
                return PackageType switch
                {
                    PackageType.YsgWithYsgPay => "<YSG_WECHAT_MCH_ID>",
                    _ => "<WECHAT_MCH_ID>"
                };
            }
        }

        public string WechatSecret
        {
            get
            {
                return PackageType switch
                {
                    PackageType.YsgWithYsgPay => "<YSG_WECHAT_SECRET>",
                    _ => "<WECHAT_SECRET>"
                };
            }
        }

        public string PrivacyPolicy
        {
            get
            {
                // The property patterns on this are tried in order, so the first true flag wins if
                // several were set. The default branch picks the Chinese page only when
                // CurrentUICulture.Name is exactly "zh-CN" (an ordinal, case-sensitive match), so
                // "zh-TW" or "zh-Hans-CN" get the English page.
                return this switch
                {
                    { IsYsg: true } => "https://www.vendor.example/moreapps/privacy_policy/ysgzip/policy_cn.html",
                    { IsZx: true } => "https://www.partner-b.example/privacy_policy/windows.daltero.unzip.pro/policy_other_cn.html",
                    { IsXsj: true } => "https://www.partner-c.example/privacy_policy/windows.zennovel.unzip.xsj/policy_other_cn.html",
                    { IsXj: true } => "https://www.partner-d.example/privacy_policy/windows.23.velroria.unzip.5/policy_other_cn.html",
                    _ => System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("zh-CN") ? "https://www.vendor.example/moreapps/privacy_policy/ZIP/policy_cn.html" : "https://www.vendor.example/moreapps/privacy_policy/ZIP/policy_en.html"
                };
            }
        }

        public string UserAgreement
        {
            get
            {
                // Uses the same flag order and the same exact "zh-CN" test as PrivacyPolicy.
                return this switch
                {
                    { IsYsg: true } => "https://www.vendor.example/protocol/windows/protocol_cn.html",
                    { IsZx: true } => "https://www.partner-b.example/privacy_policy/windows.daltero.unzip.pro/protocol_other_cn.html",
                    { IsXsj: true } => "https://www.partner-c.example/privacy_policy/windows.zennovel.unzip.xsj/protocol_other_cn.html",
                    { IsXj: true } => "https://www.partner-d.example/privacy_policy/windows.23.velroria.unzip.5/protocol_other_cn.html",
                    _ => System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("zh-CN") ? "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/protocol_other_cn.html" : "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/protocol_other_en.html"
                };
            }
        }

        public string VipUserAgreement
        {
            get
            {
                // Only the Ysg and Xj flags have their own page here. Zx and Xsj builds fall
                // through to the culture-based default.
                return this switch
                {
                    { IsYsg: true } => "https://policy.vendor.example/moreapps/privacy_policy/windows.garvivio.unzip/subscription_instructions_other.html",
                    { IsXj: true } => "https://www.partner-d.example/privacy_policy/windows.23.velroria.unzip.5/subscription_instructions_other.html",
                    _ => System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("zh-CN") ? "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/subscription_instructions_other.html" : "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/subscription_instructions_other_en.html"
                };
            }
        }

        /// <summary>
        /// Keyed by no flag: every build gets the same pair of pages, chosen by the exact "zh-CN"
        /// culture test.
        /// </summary>
        public string ActivityRules => System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("zh-CN") ? "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/coupon_rules_other.html" : "https://policy.vendor.example/moreapps/privacy_policy/windows.torlavex.unzip/coupon_rules_other_en.html";

        public string Publisher
        {
            get
            {
                // Flag-keyed in the same order as the links above, so with all flags false the
                // last branch is returned.
                return this switch
                {
                    { IsYsg: true } => "Alpha Example Co.Ltd.",
                    { IsZx: true } => "Beta Example Co., Ltd.",
                    { IsXsj: true } => "Gamma Example Co.Ltd.",
                    { IsXj: true } => "Delta Example Co.Ltd.",
                    _ => "Example Software Co.Ltd."
                };
            }
        }

        public string WebSite
        {
            get
            {
                return this switch
                {
                    { IsYsg: true } => "https://partner-a.example",
                    { IsZx: true } => "https://partner-b.example/",
                    { IsXsj: true } => "https://partner-c.example/product.html",
                    { IsXj: true } => "https://www.partner-d.example/cn/index.html",
                    _ => "https://www.vendor.example/zip/"
                };
            }
        }

        /// <summary>
        /// Pack URIs resolve only if the image is built as a resource of the TorlaVex assembly. The
        /// value becomes AppManager's ServiceQrcode.
        /// </summary>
        public string OfficialAccountImage
        {
            get
            {
                return this switch
                {
                    { IsYsg: true } => "pack://application:,,,/TorlaVex;component/Resource/ContactUs/img_code_bz.png",
                    { IsZx: true } => "pack://application:,,,/TorlaVex;component/Resource/ContactUs/qrcode_zx.jpg",
                    { IsXsj: true } => "pack://application:,,,/TorlaVex;component/Resource/ContactUs/qrcode_xsj.jpg",
                    { IsXj: true } => "pack://application:,,,/TorlaVex;component/Resource/ContactUs/qrcode_xj.jpg",
                    _ => "pack://application:,,,/TorlaVex;component/Resource/ContactUs/img_code@2x.png"
                };
            }
        }

        public string OfficialAccountDesc
        {
            get
            {
                // Caption shown with OfficialAccountImage. Its branches mirror that property, so
                // the image and the text always follow the same flag.
                return this switch
                {
                    { IsYsg: true } => "扫码关注公众号“示例账号A”",
                    { IsZx: true } => "扫码关注公众号“示例账号B”",
                    { IsXsj: true } => "扫码关注公众号“示例账号C”",
                    { IsXj: true } => "扫码关注公众号“示例账号D”",
                    _ => "扫码关注公众号“示例Windows应用”"
                };
            }
        }

        /// <summary>
        /// A mutable public field, not a property. Every package-keyed getter reads it on each
        /// call, so assigning it switches the package name, key and payment ids at once. It does
        /// not affect the Is* flags or the links keyed on them.
        /// </summary>
        public PackageType PackageType = PackageType.TorlaVexWithDefaultPay;
    }
}
