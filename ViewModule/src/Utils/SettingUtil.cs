/*
 * Loads and saves app settings and the default archive language in LocalStore under the keys
 * "Setting" and "ArchiveLanguage", creating a default value on first read.
 */
using System.Linq;
using Common.Models;
using TorlaVex.Stores;
using ViewModule.Structures;

namespace ViewModule.Utils
{
    /// <summary>
    /// GetLanguage falls back to the first ArchiveLanguages entry, which is null when that list is
    /// null or empty.
    /// </summary>
    public class SettingUtil
    {
        /// <summary>获得软件设置</summary>
        /// <returns></returns>
        public static AppSettingInfo InitSetting()
            => LocalStore.Instance.GetOrCreate("Setting", () => new AppSettingInfo());

        /// <summary>保存软件设置</summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public static void SaveSetting(AppSettingInfo setting)
            => LocalStore.Instance.Set("Setting", setting);

        /// <summary>获得默认压缩语言</summary>
        /// <returns></returns>
        public static ArchiveLanguage GetLanguage()
            => LocalStore.Instance.GetOrCreate("ArchiveLanguage", () => CommonResource.Instance.ArchiveLanguages?.FirstOrDefault());

        /// <summary>保存压缩语言</summary>
        /// <param name="language">语言类型</param>
        /// <returns></returns>
        public static void SaveLanguage(ArchiveLanguage language)
            => LocalStore.Instance.Set("ArchiveLanguage", language);
    }
}
