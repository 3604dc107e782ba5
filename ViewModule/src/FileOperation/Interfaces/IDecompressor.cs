/*
 * Decompressor contract over a BaseOptions subtype: adjust the options through an optional
 * transform function, then await Decompress; Cancel is also exposed.
 */
using System;
using System.Threading.Tasks;
using ViewModule.FileOperation.Options;

namespace ViewModule.FileOperation.Interfaces;

public interface IDecompressor<TOptions> where TOptions : BaseOptions
{
    Task Decompress();

    void ConfigureOptions(Func<TOptions, TOptions>? func = null);

    void Cancel();
}
