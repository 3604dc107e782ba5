/*
 * Maps a PublishPlatform value to its settings and to the code lists used for purchases. Settings
 * come from an embedded JSON resource named after the enum member and are read with Json.NET. The
 * code lookups are fixed switch tables. GetPriceCodes returns a list. GetRetainPriceCode and
 * GetExitPriceCode return one-element arrays, and the two subscribe lookups return a single
 * string. A few branches read AppManager.Current.IsTestEnvironment or the Experiment singleton's
 * PriceTestRole, so the same platform can get different codes depending on environment and A/B
 * group.
 */
using System;
using System.Dynamic;
using System.IO.Compression;
using System.Threading.Tasks;
using Common.Utils;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.Models.App;
using Newtonsoft.Json;
using TorlaVex.Experiment;

namespace TorlaVex.Extensions
{
    public static class PlatformExtension
    {
        /// <summary>
        /// Content that is empty or only whitespace yields default(T), which is null for reference
        /// types, so callers must handle a null result. Malformed JSON makes JsonConvert throw
        /// instead.
        /// </summary>
        public static async Task<T> GetJsonDataAsync<T>(this PublishPlatform platform)
        {
            // The resource name comes from the enum member name. For example, PublishPlatform.Ipx
            // loads "TorlaVex.Settings.Ipx.json", so renaming a member breaks its settings lookup.
            string jsonPath = $"TorlaVex.Settings.{platform}.json";
            var jsonContent = await EmbeddedUtil.GetFileJson("TorlaVex", jsonPath);
            if(string.IsNullOrWhiteSpace(jsonContent))
            {
                return default(T);
            }
            else
            {
                return JsonConvert.DeserializeObject<T>(jsonContent);
            }
        }

        /// <summary>
        /// Every platform takes the same path: it awaits the account manager's auto-login call, so
        /// any exception from that call reaches the caller.
        /// </summary>
        public static async Task AutoLoginAsync(this PublishPlatform platform)
        {
            await AppManager.Current.Account.TryAutoLoginWithCacheOrTorlavexDeviceAsync();
        }

        /// <summary>
        /// The suffix comes from AppInfo.Instance.Platform's GetPaymentSuffix. For example, a
        /// suffix "X" gives "TorlaVexZip_X".
        /// </summary>
        public static string GetRegisterPrefix(this PublishPlatform platform)
        {
            return $"TorlaVexZip_{AppInfo.Instance.Platform.GetPaymentSuffix()}";
        }
        /// <summary>
        /// 获取通用的价格代码
        /// </summary>
        public static string[] GetPriceCodes(this PublishPlatform platform, bool coupon = false, bool subscribe = false)
        {
            // Every case below assigns a new array, so null is never returned and callers may
            // change the result without affecting later calls. The coupon flag changes only the
            // third code, and only for FStyle, Ipx, NewYear, BaMiTz and LockCleaner. The subscribe
            // flag is read only in the default branch.
            string[] priceCodes = null;
            switch(platform)
            {
                // In the test environment LoTech gets a single code, otherwise three, so callers
                // must not index past the array length.
                case PublishPlatform.LoTech:
                    priceCodes = AppManager.Current.IsTestEnvironment ?
                        new string[]
                        {
                            "02645",
                        } :
                        new string[]
                        {
                            "02207",
                            "02208",
                            "02209"
                        }; break;
                case PublishPlatform.YSGPlus:
                    priceCodes = new string[]
                    {
                        "0019",
                        "0556",
                        "0535"
                    }; break;
                case PublishPlatform.PowerJU:
                    priceCodes = new string[]
                    {
                        "04359",
                        "04362",
                        "04363"
                    }; break;
                // These three platforms share one table. Outside test, coupon true ends the list
                // with "03125" and coupon false with "03124".
                case PublishPlatform.FStyle:
                case PublishPlatform.Ipx:
                case PublishPlatform.NewYear:
                    priceCodes = AppManager.Current.IsTestEnvironment ?
                        new string[]
                        {
                            "02644"
                        } :
                        new string[]
                        {
                            "03127",
                            "03126",
                            coupon ? "03125" : "03124"
                        }; break;
                case PublishPlatform.BaMiTz:
                    // The price role is checked before the environment, so role "B" gets its own
                    // three codes even in test. Any other role falls back to the same table as the
                    // FStyle group. For example, role "A" in test gives { "02644" }.
                    priceCodes = TorlaVex.Experiment.Experiment.Instance.PriceTestRole == "B" ? new string[]
                    {
                        "04411",
                        "04410",
                        coupon ? "04409" : "04408"
                    } : AppManager.Current.IsTestEnvironment ? new string[] {
                        "02644"
                    } : new string[]
                    {
                        "03127",
                        "03126",
                        coupon ? "03125" : "03124"
                    }; break;
                case PublishPlatform.LockCleaner:
                    // LockCleaner has no test-environment branch. Example: role "A" with coupon
                    // true gives { "04122", "04121", "04123" }.
                    priceCodes = TorlaVex.Experiment.Experiment.Instance.PriceTestRole == "B" ? new string[]
                    {
                        "04407",
                        "04406",
                        coupon ? "04405" : "04404",
                    } : new string[]
                    {
                        "04122",
                        "04121",
                        coupon ? "04123" : "04120"
                    }; break;
                case PublishPlatform.OKZB:
                    priceCodes = new string[]
                    {
                        "02538",
                        "02537",
                        "02534"
                    }; break;
                case PublishPlatform.TYLockScreen:
                    priceCodes = new string[]
                    {
                        "01328",
                        "01329",
                        "01331"
                    }; break;
                case PublishPlatform.ScreenLocker:
                    priceCodes = new string[]
                    {
                        "03071",
                        "03074",
                        "03075"
                    }; break;
                case PublishPlatform.QYShure:
                    priceCodes = new string[]
                    {
                        "03738",
                        "03741",
                        "03742"
                    }; break;
                case PublishPlatform.XDianDz:
                    priceCodes = new string[]
                    {
                        "02479",
                        "02482",
                        "02480"
                    }; break;
                case PublishPlatform.Weatherforecast:
                    priceCodes = new string[]
                    {
                        "02474",
                        "02473",
                        "02470"
                    }; break;
                case PublishPlatform.YJTZZS:
                    priceCodes = new string[]
                    {
                        "02038",
                        "02039",
                        "02036"
                    }; break;
                    case PublishPlatform.KDJH:
                        priceCodes = new string[]
                        {
                            "02491",
                            "0959",
                            "0957"
                        }; break;
                case PublishPlatform.OKZBTZTZ:
                    priceCodes = new string[]
                    {
                        "02641",
                        "02640",
                        "02637"
                    }; break;
                case PublishPlatform.YBLLQ:
                    priceCodes = new string[]
                    {
                        "02294",
                        "02293",
                        "02292"
                    }; break;
                case PublishPlatform.BingXiangLock:
                    priceCodes = new string[]
                    {
                        "04251",
                        "04254",
                        "04255"
                    }; break;
                case PublishPlatform.WooLock:
                    priceCodes = new string[]
                    {
                        "04256",
                        "04259",
                        "04260"
                    }; break;
                case PublishPlatform.ChalianGyXm:
                    priceCodes = new string[]
                    {
                        "01689",
                        "01691",
                        "01692"
                    }; break;
                case PublishPlatform.DiZhui:
                    priceCodes = new string[]
                    {
                        "04308",
                        "04311",
                        "04312"
                    }; break;
                // Catches every platform without its own case, including members added to the enum
                // later. Subscribe true gives four codes and false gives three, so the length
                // depends on that flag.
                default:
                    priceCodes = subscribe ?
                        new string[]
                        {
                            "02076",
                            "02079",
                            "03442",
                            "03310"
                        } :
                        new string[]
                        {
                            "02080",
                            "02079",
                            "02076" //会员价格
                        };
                    break;
            }
            return priceCodes;
        }

        public static string[] GetRetainPriceCode(this PublishPlatform platform, bool coupon = false)
        {
            // Each branch returns a new one-element array. Platforms with no case here, such as
            // YSGPlus, KDJH, YJTZZS and OKZBTZTZ, get the default code.
            switch (platform)
            {
                case PublishPlatform.LoTech:
                    return new string[] { "02210" };
                // These four share "03125", the same code GetPriceCodes puts last for the FStyle
                // group outside test when coupon is true.
                case PublishPlatform.BaMiTz:
                case PublishPlatform.NewYear:
                case PublishPlatform.Ipx:
                case PublishPlatform.FStyle:
                    return new string[] { "03125" };

                // "04123" is also the coupon code that GetPriceCodes puts last for LockCleaner
                // outside price role "B".
                case PublishPlatform.LockCleaner:
                    return new string[] { "04123" };
                case PublishPlatform.OKZB:
                    return new string[] { "02535" };
                case PublishPlatform.TYLockScreen:
                    return new string[] { "01330" };
                case PublishPlatform.ScreenLocker:
                    return new string[] { "03072" };
                case PublishPlatform.QYShure:
                    return new string[] { "03739" };
                case PublishPlatform.Weatherforecast:
                    return new string[] { "02466" };
                case PublishPlatform.XDianDz:
                    return new string[] { "02481" };
                case PublishPlatform.YBLLQ:
                    return new string[] { "02296" };

                case PublishPlatform.BingXiangLock:
                    return new string[] { "04252" };

                case PublishPlatform.WooLock:
                    return new string[] { "04257" };

                case PublishPlatform.ChalianGyXm:
                    return new string[] { "01690" };

                case PublishPlatform.DiZhui:
                    return new string[] { "04309" };

                case PublishPlatform.PowerJU:
                    return new string[] { "04360" };

                default:
                    return new string[] { "02077" };
            }
        }

        public static string[] GetExitPriceCode(this PublishPlatform platform)
        {
            // No branch here depends on the environment or an experiment. Some platforms missing
            // from the retain table have a case here (YSGPlus, Love, KDJH, YJTZZS), while
            // LockCleaner, FStyle and OKZBTZTZ fall to the default.
            switch (platform)
            {
                case PublishPlatform.YSGPlus:
                    return new string[] { "02212" };
                case PublishPlatform.BaMiTz:
                    return new string[] { "02176" };
                case PublishPlatform.LoTech:
                    return new string[] { "02211" };
                case PublishPlatform.PowerJU:
                    return new string[] { "04361" };
                case PublishPlatform.Ipx:
                    return new string[] { "02175" };
                case PublishPlatform.Love:
                    return new string[] { "02432" };
                case PublishPlatform.NewYear:
                    return new string[] { "02759" };
                case PublishPlatform.ScreenLocker:
                    return new string[] { "03073" };
                case PublishPlatform.QYShure:
                    return new string[] { "03740" };
                case PublishPlatform.Weatherforecast:
                    return new string[] { "02472" };
                case PublishPlatform.XDianDz:
                    return new string[] { "02392" };
                case PublishPlatform.KDJH:
                    return new string[] { "02393" };
                case PublishPlatform.YJTZZS:
                    return new string[] { "02390" };
                case PublishPlatform.OKZB:
                    return new string[] { "02533" };
                case PublishPlatform.TYLockScreen:
                    return new string[] { "02536" };
                case PublishPlatform.YBLLQ:
                    return new string[] { "02299" };
                case PublishPlatform.BingXiangLock:
                    return new string[] { "04253" };

                case PublishPlatform.WooLock:
                    return new string[] { "04258" };

                case PublishPlatform.ChalianGyXm:
                    return new string[] { "03183" };

                case PublishPlatform.DiZhui:
                    return new string[] { "04310" };
                default:
                    return new string[] { "02078" };
            }
        }

        /// <summary>
        /// 获取订阅的订阅代码
        /// </summary>
        public static string GetSubscribeCode(this PublishPlatform platform)
        {
            // BaMiTz gets the same code in every environment. Ipx and every other platform switch
            // on IsTestEnvironment. For example, Ipx outside test gets "03310", which also appears
            // in GetPriceCodes' default subscribe list.
            switch (platform)
            {
                case PublishPlatform.BaMiTz:
                    return "03297";
                case PublishPlatform.Ipx:
                    return AppManager.Current.IsTestEnvironment ? "02639": "03310";
                default:
                    return AppManager.Current.IsTestEnvironment ? "02642" : "03298";
            }
        }

        /// <summary>
        /// Returns one code string, not an array like the price-code lookups above.
        /// </summary>
        public static string GetUninstallSubscribeCode(this PublishPlatform platform, bool subscribe = false)
        {
            switch (platform)
            {
                case PublishPlatform.YJTZZS:
                    return subscribe ? "04536" : "04536";
                default:
                    return AppManager.Current.IsTestEnvironment ? "04536" : "04536";
            }
        }
    }
}
