/*
 * These tests check GetPriceCodes, which chooses price codes from the channel, the
 * test-environment flag, and the coupon and subscribe flags. Each case runs on a fresh machine
 * with free-trial role A and price-test role B, and the codes must come back in the listed order.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using TorlaVex.Extensions;

namespace TorlaVex.Tests;

[Collection("Sdk")]
public class PlatformExtensionTests
{
    [Theory]
    [InlineData(PublishPlatform.LoTech, true, false, false, "02645")]
    [InlineData(PublishPlatform.LoTech, false, false, false, "02207 02208 02209")]
    [InlineData(PublishPlatform.Ipx, true, true, false, "02644")]
    [InlineData(PublishPlatform.FStyle, false, true, false, "03127 03126 03125")]
    [InlineData(PublishPlatform.NewYear, false, false, false, "03127 03126 03124")]
    [InlineData(PublishPlatform.BaMiTz, true, false, false, "04411 04410 04408")]
    [InlineData(PublishPlatform.BaMiTz, false, true, false, "04411 04410 04409")]
    [InlineData(PublishPlatform.LockCleaner, false, true, false, "04407 04406 04405")]
    [InlineData(PublishPlatform.YSGPlus, false, true, true, "0019 0556 0535")]
    [InlineData(PublishPlatform.ZipWindowsNoPayDu, true, true, true, "02076 02079 03442 03310")]
    [InlineData(PublishPlatform.ZipWindowsNoPayDu, false, false, false, "02080 02079 02076")]
    public void PriceCodesFollowEnvironmentRoleAndFlags(PublishPlatform platform, bool testEnvironment, bool coupon, bool subscribe, string expected)
    {
        Sdk.NewMachine();
        AppManager.Current.IsTestEnvironment = testEnvironment;
        try
        {
            Assert.Equal(expected.Split(' '), platform.GetPriceCodes(coupon, subscribe));
        }
        finally
        {
            // IsTestEnvironment belongs to the process-wide AppManager.Current, so it is reset
            // even when the assertion fails; otherwise later tests would see the test environment.
            AppManager.Current.IsTestEnvironment = false;
        }
    }
}
