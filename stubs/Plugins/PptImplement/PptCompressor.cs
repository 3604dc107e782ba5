// Stand-in for the maker's downloadable PPT plugin (PptImplement.dll, type PptCompressor):
// shrinks each .pptx by re-encoding the pictures inside it.
using PluginCommon.Interfaces;
using PluginCommon.Options;
using PluginStandIn;

namespace PptImplement;

public class PptCompressor : IBasePluginCompress
{
    public Task CompressAsync(BasePluginOption option) => PluginRunner.RunAsync(option, OfficePictures.CompressAsync);
}
