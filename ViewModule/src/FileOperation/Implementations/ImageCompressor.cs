/*
 * Compresses a batch of image files with ImageSharp, one at a time. Each result goes into the
 * output directory under the source base name plus a millisecond timestamp. The compress mode
 * decides how each image is changed: lossless WebP, scaling by a ratio, stretching to fixed
 * pixels, shrinking toward a target size, or picking a quality from the file size. Written paths
 * are gathered in Option.SuccessNames. After the loop, analytics events and completion are
 * reported through callbacks on Option.
 */
using Torlavex.Analysis.Models;
using PluginCommon;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Webp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using ViewModule.Enums;
using ViewModule.FileOperation.Options;
using ViewModule.Utils;

namespace ViewModule.FileOperation.Implementations
{
    public  class ImageCompressor : CompressorBase<ImageCompressionOptions>
    {
        public override async Task Compress()
        {
            // The batch runs inside ProcessSimulationAsync, which supplies the message callback
            // action and the cancellation token used when loading and saving. The second lambda
            // only forwards each (percent, name) pair to Option.Progress.
            await ProcessSimulationAsync(async (action, token) =>
            {
                await base.Compress();

                // A new bag is made for each run, so SuccessNames lists only the outputs of this
                // call.
                Option.SuccessNames = new ConcurrentBag<string>();

                // A null source list processes nothing but still sends the finish events and the
                // completion call below.
                var items = Option?.SourceNames ?? Array.Empty<string>();
                foreach (var input in items)
                {
                    string output;
                    switch (Option?.ImageFormat)
                    {
                        case ImageFormat.Png or ImageFormat.Jpg or ImageFormat.Gif or ImageFormat.Webp:
                            // A chosen format gives the extension from the enum name in lower case,
                            // so Webp gives ".webp". Original keeps the input's extension. The
                            // millisecond timestamp keeps outputs from inputs with the same base
                            // name apart.
                            output = Path.Combine(Option?.Output, $"{Path.GetFileNameWithoutExtension(input)}_{DateTime.Now:yyyyMMddHHmmssfff}.{Option?.ImageFormat.ToString().ToLower()}");
                            break;
                        default:
                            output = Path.Combine(Option?.Output, $"{Path.GetFileNameWithoutExtension(input)}_{DateTime.Now:yyyyMMddHHmmssfff}{Path.GetExtension(input)}");
                            break;
                    }

                    action($"压缩到 【{output}】");
                   
                    // 加载原图
                    using var image = await Image.LoadAsync(input, token);

                    // 根据压缩模式处理
                    switch (Option?.CompressMode)
                    {
                        case ImageCompressMode.Lossless:
                            // 无损压缩（仅WEBP支持）, so the file is named .webp whatever the format.
                            output = Path.ChangeExtension(output, ".webp");
                            await image.SaveAsWebpAsync(output, new WebpEncoder
                            {
                                Method = WebpEncodingMethod.BestQuality, // 最佳压缩质量
                                FileFormat = WebpFileFormatType.Lossless // 启用无损模式
                            }, token);
                            break;
                        // Ratio scales both sides alike and the result is truncated, so 0.5 on a
                        // 1920x1075 image gives 960x537.
                        case ImageCompressMode.ProportionalCompression:
                            if (Option.Ratio == null)
                                throw new ArgumentException("Proportional模式必须指定maxWidthOrHeight");

                            // 等比缩放（保留原始高宽比）
                            image.Mutate(p => p.Resize(new ResizeOptions
                            {
                                Size = new Size((int)(image.Width * Option.Ratio), (int)(image.Height * Option.Ratio)),
                            }));
                            // SaveAsync picks the encoder from the output extension, so the format
                            // chosen earlier decides the file type.
                            await image.SaveAsync(output, token);
                            break;

                        // Width and Height are used exactly as given, so 1920x1080 to 800x800
                        // squeezes the picture instead of cropping it.
                        case ImageCompressMode.SpecifyPixels:
                            if (Option.Width == null || Option.Height == null)
                                throw new ArgumentException("SpecifyPixels模式必须指定targetValue（目标宽高）");

                            // 精确尺寸压缩（可能扭曲图像）
                            image.Mutate(p => p.Resize(new ResizeOptions
                            {
                                Size = new Size((int)Option.Width, (int)Option.Height),
                                Mode = ResizeMode.Stretch// 强制缩放
                            }));
                            await image.SaveAsync(output, token);
                            break;

                        case ImageCompressMode.SpecifySize:
                            if (Option.Value == null)
                                throw new ArgumentException("SpecifySize模式必须指定targetValue（目标大小KB）");
                            // Value is in KB and is turned into bytes for the helper, so 200
                            // becomes 204800. The helper encodes the image and writes it to
                            // output.
                            await ImageSharpUtil.CompressImageToSizeAsync(image, output, (uint)Option.Value * 1024);
                            break;

                        case ImageCompressMode.SmartCompression:
                            // 根据文件大小智能选择压缩强度
                            var fileKb =  new FileInfo(input).Length / 1024;
                            // The size is in whole KB by integer division, and each bound is
                            // strict: 3000 KB gives 70, 1500 gives 75, 600 gives 80, and exactly
                            // 500 gives 85.
                            int quality = fileKb switch
                            {
                                > 2048 => 70,
                                > 1024 => 75,
                                > 500 => 80,
                                _ => 85
                            };
                            // JPEG and WebP take the quality; other formats are written as their
                            // extension names them, so a png keeps its transparency.
                            var ext = Path.GetExtension(output).ToLowerInvariant();
                            if (ext is ".jpg" or ".jpeg")
                                await image.SaveAsJpegAsync(output, new JpegEncoder { Quality = quality },token);
                            else if (ext == ".webp")
                                await image.SaveAsWebpAsync(output, new WebpEncoder { Quality = quality }, token);
                            else
                                await image.SaveAsync(output, token);
                            break;
                    }
                    // This runs after the mode switch, so a lossless item is listed under its
                    // .webp name.
                    Option?.SuccessNames?.Add( output );
                }
                // An exception from any item leaves the loop, so both analytics events and the
                // completion call are reached only when every item finished.
                Option?.SendBurialPoint?.Invoke(new CustomEventData
                {
                    EventName = "e_img_cp",
                    Params = new()
                    {
                        { "requestId", Option?.RequestId },
                        { "step_name", "img_cp_finish" },
                    }
                });

                Option?.SendBurialPoint?.Invoke(new CustomEventData
                {
                    EventName = "image_compress_finish",
                });

                // Completion is reported as true here. A thrown exception skips this call
                // altogether.
                Option?.OperationCompleted?.Invoke(true);
            }, (percent, name) =>
            {
                Option?.Progress?.Invoke(percent, name);
                return Task.CompletedTask;
            });
        }
    }
}
