// Stand-in for the maker's downloadable ID-photo plugin (IdPhotoImplement.dll, type
// IdPhotoCompressor): no served package can segment a person, so it lays transparent pixels over
// the chosen colour and fills the background reaching the picture's border with it.
using PluginCommon.Interfaces;
using PluginCommon.Options;
using PluginStandIn;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace IdPhotoImplement;

public class IdPhotoCompressor : IBasePluginCompress
{
    /// <summary>
    /// A pixel within this RGB distance of the top-left pixel counts as background.
    /// </summary>
    private const int Tolerance = 48;

    public Task CompressAsync(BasePluginOption option) => PluginRunner.RunAsync(option,
        (source, folder, progress, token) => ChangeBackgroundAsync((IdPhotoPluginOption)option, source, folder, progress, token));

    private static Task<string> ChangeBackgroundAsync(IdPhotoPluginOption option, string source, string folder,
        Action<int> progress, CancellationToken token)
    {
        var extension = string.IsNullOrEmpty(option.OutExtension) ? Path.GetExtension(source) : option.OutExtension;
        return PluginRunner.WriteAsync(PluginRunner.Target(folder, source, extension), target => Task.Run(() =>
        {
            var colour = Color.ParseHex(option.BackgroundColor).ToPixel<Rgba32>();
            using var image = Image.Load<Rgba32>(source);
            int width = image.Width, height = image.Height;
            for (var y = 0; y < height; y++)
            {
                token.ThrowIfCancellationRequested();
                for (var x = 0; x < width; x++)
                    if (image[x, y].A < 255)
                        image[x, y] = Over(image[x, y], colour);
            }

            progress(50);
            // Fills, from every background pixel on the border, the background pixels reached
            // through their neighbours.
            var background = image[0, 0];
            var seen = new bool[width * height];
            var queue = new Queue<(int X, int Y)>();
            for (var x = 0; x < width; x++)
            {
                queue.Enqueue((x, 0));
                queue.Enqueue((x, height - 1));
            }

            for (var y = 0; y < height; y++)
            {
                queue.Enqueue((0, y));
                queue.Enqueue((width - 1, y));
            }

            while (queue.TryDequeue(out var p))
            {
                if (p.X < 0 || p.Y < 0 || p.X >= width || p.Y >= height || seen[p.Y * width + p.X]) continue;
                seen[p.Y * width + p.X] = true;
                if (!Near(image[p.X, p.Y], background)) continue;
                image[p.X, p.Y] = colour;
                queue.Enqueue((p.X + 1, p.Y));
                queue.Enqueue((p.X - 1, p.Y));
                queue.Enqueue((p.X, p.Y + 1));
                queue.Enqueue((p.X, p.Y - 1));
            }

            token.ThrowIfCancellationRequested();
            image.Save(target);
        }, token));
    }

    private static Rgba32 Over(Rgba32 pixel, Rgba32 colour) => new(
        (byte)((pixel.R * pixel.A + colour.R * (255 - pixel.A)) / 255),
        (byte)((pixel.G * pixel.A + colour.G * (255 - pixel.A)) / 255),
        (byte)((pixel.B * pixel.A + colour.B * (255 - pixel.A)) / 255));

    private static bool Near(Rgba32 a, Rgba32 b)
    {
        int r = a.R - b.R, g = a.G - b.G, bl = a.B - b.B;
        return r * r + g * g + bl * bl <= Tolerance * Tolerance;
    }
}
