using PluginCommon.Options;

namespace PluginCommon.Interfaces;

/// <summary>
/// Entry point of a downloadable plugin assembly.
/// </summary>
public interface IBasePluginCompress
{
    Task CompressAsync(BasePluginOption option);
}
