/*
 * Provides one shared, lazily built set of choices for compression settings: preset volume sizes,
 * size units and compression levels with localized names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Languages;
using ViewModule.Models;

namespace ViewModule.Structures
{
    public class CompressParam
    {
        /// <summary>
        /// The first entry has an empty Description and the unit "自定义" (custom), so it stands for a
        /// size the user types in. The other entries pair a number with a unit; the capacity of 9
        /// matches the entry count.
        /// </summary>
        public List<VolumeUnit> VolumeSize { get; } = new List<VolumeUnit>(9)
        {
            new VolumeUnit(){Description = "", Unit="自定义"},
            new VolumeUnit(){Description = "512", Unit = "KB"},
            new VolumeUnit(){Description = "1", Unit = "MB"},
            new VolumeUnit(){Description = "2", Unit = "MB"},
            new VolumeUnit(){Description = "25", Unit = "MB"},
            new VolumeUnit(){Description = "100", Unit = "MB"},
            new VolumeUnit(){Description = "700", Unit = "MB"},
            new VolumeUnit(){Description = "4.38", Unit = "GB"},
            new VolumeUnit(){Description = "7.96", Unit = "GB"},
        };

        /// <summary>
        /// Unit is the full unit name and Description its one-letter short form, for example "MB"
        /// and "M".
        /// </summary>
        public List<VolumeUnit> VolumeUnit { get; } = new List<VolumeUnit>(4) { 
            new VolumeUnit(){Unit = "B", Description = "B"},
            new VolumeUnit(){Unit = "KB", Description = "K"},
            new VolumeUnit(){Unit = "MB", Description = "M"},
            new VolumeUnit(){Unit = "GB", Description = "G"}
        };

        /// <summary>
        /// Only levels 1, 5 and 9 are offered. Their names come from the language resources once,
        /// when the shared instance is built.
        /// </summary>
        public ObservableCollection<CompressLevel> Levels { get; } = new ObservableCollection<CompressLevel>
        {
            new CompressLevel{Description =Language.Instance.GetResourceValue("UltraFast"), Level = 1},
            new CompressLevel{Description =Language.Instance.GetResourceValue("Standard"), Level = 5},
            new CompressLevel{Description = Language.Instance.GetResourceValue("Ultra"), Level = 9}
        };

        public static CompressParam Instance => Lazy.Value;
        private static readonly Lazy<CompressParam> Lazy = new Lazy<CompressParam>(() => new CompressParam());
    }
}
