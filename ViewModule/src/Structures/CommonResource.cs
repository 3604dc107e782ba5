/*
 * Provides one shared, lazily built list of code-page choices for reading archive entry names,
 * each with a localized description.
 */
using System;
using System.Collections.ObjectModel;
using Common.Models;
using Languages;

namespace ViewModule.Structures
{
    public class CommonResource
    {
        /// <summary>
        /// Each Code is a code-page number kept as a string, with its label taken from the language
        /// resources. The first entry has no code and is labelled with the "Default" resource.
        /// Descriptions are looked up only once, when the single instance is built, so a later
        /// language change does not update them.
        /// </summary>
        public ObservableCollection<ArchiveLanguage> ArchiveLanguages { get; } = new ObservableCollection<ArchiveLanguage>
        {
            new ArchiveLanguage { Code = string.Empty, Description = Language.Instance.GetResourceValue("Default") },
            new ArchiveLanguage { Code = "65001", Description = Language.Instance.GetResourceValue("Utf8") },
            new ArchiveLanguage { Code = "936", Description = Language.Instance.GetResourceValue("SimplifiedChinese") },
            new ArchiveLanguage { Code = "850", Description = Language.Instance.GetResourceValue("MultilingualLatin") },
            new ArchiveLanguage { Code = "852", Description = Language.Instance.GetResourceValue("Latin") },
            new ArchiveLanguage { Code = "866", Description = Language.Instance.GetResourceValue("Russian") },
            new ArchiveLanguage { Code = "874", Description = Language.Instance.GetResourceValue("Thai") },
            new ArchiveLanguage { Code = "932", Description = Language.Instance.GetResourceValue("Japanese") },
            new ArchiveLanguage { Code = "949", Description = Language.Instance.GetResourceValue("Korean") },
            new ArchiveLanguage { Code = "950", Description = Language.Instance.GetResourceValue("TraditionalChinese") },
            new ArchiveLanguage { Code = "1250", Description = Language.Instance.GetResourceValue("CentralEurope") },
            new ArchiveLanguage { Code = "1251", Description = Language.Instance.GetResourceValue("Cyrillic") },
            new ArchiveLanguage { Code = "1252", Description = Language.Instance.GetResourceValue("LatinI") },
            new ArchiveLanguage { Code = "1253", Description = Language.Instance.GetResourceValue("Greek") },
            new ArchiveLanguage { Code = "1254", Description = Language.Instance.GetResourceValue("Turkish") },
            new ArchiveLanguage { Code = "1255", Description = Language.Instance.GetResourceValue("Hebrew") },
            new ArchiveLanguage { Code = "1256", Description = Language.Instance.GetResourceValue("Arabic") },
            new ArchiveLanguage { Code = "1257", Description = Language.Instance.GetResourceValue("BalticSea") },
            new ArchiveLanguage { Code = "1258", Description = Language.Instance.GetResourceValue("Vietnam") },
        };

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when first accessed
        /// from several threads at the same time, and every caller shares it.
        /// </summary>
        public static CommonResource Instance => Lazy.Value;
        private static readonly Lazy<CommonResource> Lazy = new Lazy<CommonResource>(() => new CommonResource());
    }
}
