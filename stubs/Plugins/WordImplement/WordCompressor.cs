// Stand-in for the maker's downloadable Word plugin (WordImplement.dll, type WordCompressor):
// shrinks each .docx by re-encoding the pictures inside it.
using PluginCommon.Interfaces;
using PluginCommon.Options;
using PluginStandIn;

namespace WordImplement;

public class WordCompressor : IBasePluginCompress
{
    public Task CompressAsync(BasePluginOption option) => PluginRunner.RunAsync(option, OfficePictures.CompressAsync);
}
