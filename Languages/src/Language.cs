/*
 * Switches the WPF application's language dictionary to match the current UI culture and reads
 * localized strings from application resources. One lazily created instance is shared. SetLanguage
 * removes the merged dictionary whose source matches the Langs pack path, then merges the file
 * named after the culture's leading code, so later GetResourceValue lookups resolve against it.
 */
namespace Languages
{
    using System;
    using System.Windows;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Globalization;

    public class Language
    {
        /// <summary>
        /// Lazy creates the instance on first access to Instance and, in its default mode, only
        /// once across threads.
        /// </summary>
        private static readonly Lazy<Language> Lazy = new Lazy<Language>(() => new Language());

        public static Language Instance => Lazy.Value;

        /// <summary>
        /// Set the language before or after open other window
        /// </summary>
        public void SetLanguage()
        {
            /*
            * pack://application:,,,/Languages;component/Langs/zh.xaml
            * pack://application:,,,/Languages;component/Langs/en.xaml
            * */
            string pat = @"pack://application:,,,/Languages;component/Langs/[^""]+\.xaml";
            //系统对象的正则方式
            Regex regex = new Regex(pat);

            //获取原来的语言字典资源（系统对象）
            ResourceDictionary langRd = Application.Current.Resources.MergedDictionaries.FirstOrDefault(p => null != p.Source && regex.IsMatch(p.Source.ToString()));
            // If no earlier language dictionary is merged, such as on the first call, nothing is
            // removed.
            if (langRd != null)
            {
                //移除掉原来的语言字典资源（系统对象）
                Application.Current.Resources.MergedDictionaries.Remove(langRd);
            }

            //设置新的语言字典
            //首先从系统对象获取当前语言，取“-”之前的字符串；
            var twoCode = CultureInfo.CurrentUICulture.Name.ToLower().Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries).First();
            // For a culture named zh-CN the code is zh, so Langs/zh.xaml is loaded.
            ResourceDictionary langRdNew = new ResourceDictionary
            {
                Source = new Uri($"pack://application:,,,/Languages;component/Langs/{twoCode}.xaml", UriKind.RelativeOrAbsolute)
            };

            //添加到资源中
            Application.Current.Resources.MergedDictionaries.Add(langRdNew);
        }

        public string GetResourceValue(string key)
        {
            // The pattern matches any non-null resource, while a missing key falls through to
            // null.
            if (Application.Current.Resources[key] is { } value)
            {
                return value.ToString();
            }

            return null;
        }
    }
}
