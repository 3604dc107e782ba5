/*
 * Three compression modes; QuickSpeed is the zero default, and Custom comes last.
 */
namespace ViewModule.Enums;

public enum CompressMode
{
    QuickSpeed,
    SmallVolume,
    Custom
}
