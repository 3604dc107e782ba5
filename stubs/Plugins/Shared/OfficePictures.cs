// Stand-in part shared by the maker's downloadable Word and PPT plugin assemblies (WordImplement,
// PptImplement): shrinks a .docx/.pptx by re-encoding the pictures inside its zip package.
using System.IO.Compression;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;

namespace PluginStandIn;

internal static class OfficePictures
{
    /// <summary>
    /// Larger pictures are scaled down to fit this many pixels on their longer side.
    /// </summary>
    private const int MaxSide = 1600;

    /// <summary>
    /// Writes a copy of the package with every entry under its own name; JPEG and PNG pictures
    /// are scaled down and re-encoded, and kept only when that made them smaller.
    /// </summary>
    internal static Task<string> CompressAsync(string source, string folder, Action<int> progress,
        CancellationToken token) =>
        PluginRunner.WriteAsync(PluginRunner.Target(folder, source, Path.GetExtension(source)), target => Task.Run(() =>
        {
            using var input = ZipFile.OpenRead(source);
            using var output = ZipFile.Open(target, ZipArchiveMode.Create);
            var entries = input.Entries;
            for (var i = 0; i < entries.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var entry = entries[i];
                var data = Read(entry);
                var encoder = EncoderFor(entry.Name);
                if (encoder != null) data = Shrink(data, encoder);
                var copy = output.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                copy.LastWriteTime = entry.LastWriteTime;
                using (var stream = copy.Open()) stream.Write(data);
                progress((i + 1) * 100 / entries.Count);
            }
        }, token));

    private static IImageEncoder? EncoderFor(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => new JpegEncoder { Quality = 60 },
        ".png" => new PngEncoder { CompressionLevel = PngCompressionLevel.BestCompression },
        _ => null
    };

    private static byte[] Read(ZipArchiveEntry entry)
    {
        using var stream = entry.Open();
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }

    private static byte[] Shrink(byte[] data, IImageEncoder encoder)
    {
        try
        {
            using var image = Image.Load(data);
            if (image.Width > MaxSide || image.Height > MaxSide)
                image.Mutate(x => x.Resize(new ResizeOptions { Mode = ResizeMode.Max, Size = new Size(MaxSide, MaxSide) }));
            using var memory = new MemoryStream();
            image.Save(memory, encoder);
            return memory.Length < data.Length ? memory.ToArray() : data;
        }
        catch (ImageFormatException)
        {
            // A picture ImageSharp can't read stays as it is.
            return data;
        }
    }
}
