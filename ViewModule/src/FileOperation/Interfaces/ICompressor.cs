/*
 * Compressor contract over a BaseOptions subtype: adjust the options through an optional transform
 * function, then await Compress; Cancel is also exposed.
 */
using System;
using System.Threading.Tasks;
using ViewModule.FileOperation.Options;

namespace ViewModule.FileOperation.Interfaces;

public interface ICompressor<TOptions> where TOptions : BaseOptions
{
    Task Compress();

    void ConfigureOptions(Func<TOptions, TOptions>? func = null);

    void Cancel();
}
