/*
 * One lazily created shared instance whose Args carries launch arguments to the window's view
 * model.
 */
using System;

namespace ZipAnomalyDetection
{
    class ApplicationInfo
    {
        public static ApplicationInfo Instance => Lazy.Value;
        private static readonly Lazy<ApplicationInfo> Lazy = new Lazy<ApplicationInfo>(() => new ApplicationInfo());
        public string[] Args { get; set; }
    }
}
