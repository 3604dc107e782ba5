/*
 * Saves settings through SettingUtil and reads them back two ways, through InitSetting and
 * directly from LocalStore under the key "Setting", expecting the same flags and format list from
 * both.
 */
using Common.Models;
using TorlaVex.Stores;
using ViewModule.Utils;

public class SettingsTests
{
    [Fact]
    public void SavedSettings_AreReadBackUnderTheSettingKey()
    {
        SettingUtil.SaveSetting(new AppSettingInfo { IsExplore = true, IsAssociated = true, AssociatedFileFormat = [".zip", ".7z"] });

        var read = SettingUtil.InitSetting();
        var stored = LocalStore.Instance.Get<AppSettingInfo>("Setting");

        foreach (var info in new[] { read, stored })
        {
            Assert.Equal((true, true), (info.IsExplore, info.IsAssociated));
            Assert.Equal([".zip", ".7z"], info.AssociatedFileFormat);
        }
    }
}
