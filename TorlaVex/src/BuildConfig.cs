/*
 * Holds this build's configuration identifier as a single compile-time string constant.
 */
using Torlavex.AppBase;

namespace TorlaVex
{
    public static class BuildConfig
    {
        public const string Configuration = "YS2345";
    }
}
