/*
 * Region names kept as string constants: MainRegion and SettingBasic.
 */
namespace ViewModule.Const;

public class RegionConst
{
    public const string MainRegion = "MainRegion";
    public const string SettingBasic = "SettingBasic";
    
}
