/*
 * Holds app-wide state in one shared, lazily created instance: launch arguments, command data,
 * background tasks, plugin config and version data. Opacity, SoftCompressSize and ShowBadge notify
 * bound views of changes through SetProperty; the other properties raise no notification.
 */
using System;
using System.Threading.Tasks;
using Common.Models;
using Prism.Mvvm;
using ViewModule.Models;

namespace ViewModule
{
    public class ApplicationInfo : BindableBase
    {
        private bool _showBadge;

        private double _opacity = 1;

        private double _softCompressSize = 0;

        /// <summary>
        /// Default Lazy mode builds the instance once, on the first read of Instance, even when
        /// threads race.
        /// </summary>
        private static readonly Lazy<ApplicationInfo> Lazy = new Lazy<ApplicationInfo>(() => new ApplicationInfo());

        public static ApplicationInfo Instance => Lazy.Value;

        public string[] Args { get; set; }

        public ContextMenuCommandData CommandData { get; set; }

        public Task TorlaVexInitTask { get; set; }

        public Task ExperimentTask { get; set; }

        public string MainViewName { get; set; } = "ZipView";

        public double Opacity
        {
            get => _opacity;
            set => SetProperty(ref _opacity, value);
        }

        public bool Visible
        {
            // Truncates before comparing, so 1.5 counts as visible and 0.99 does not; the setter
            // writes 1 or 0 to Opacity, so only Opacity raises a change notification.
            get => (int)Opacity == 1;
            set => Opacity = value ? 1 : 0;
        }

        public PluginConfig PluginConfig { get; set; }

        public double SoftCompressSize
        {
            get => _softCompressSize;
            set => SetProperty(ref _softCompressSize, value);
        }

        public Task VersionCompairTask { get; set; }

        public bool ShowBadge
        {
            get => _showBadge;
            set => SetProperty(ref _showBadge, value);
        }

        public VersionCompair VersionCompair { get; set; }
    }
}
