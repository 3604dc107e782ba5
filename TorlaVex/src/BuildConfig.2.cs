/*
 * Exposes one compile-time string constant identifying this build's configuration.
 */
using TorlaVex.Enums;

namespace TorlaVex
{
    public static class BuildConfig
    {
        public const string Configuration = "奇虎联运";
    }
}
