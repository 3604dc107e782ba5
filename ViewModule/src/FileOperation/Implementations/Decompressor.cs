/*
 * Extracts one or more archives at the same time through the SevenZip helpers, and reports
 * progress, per-archive results and analytics events through callbacks on the options. Decompress
 * checks the options through the base class. For each source path it then loads the archive items,
 * gets a password, picks an output folder from the operation mode and extracts through OpenAsZip.
 * After that it may focus the extracted files, delete the source and signal completion. OpenAsZip
 * turns error messages and exceptions into failed-item callbacks and returns whether extraction
 * succeeded. Both methods share the base class's cancellation source, and a cancel leaves
 * Decompress as an OperationCanceledException reported by one cancel event.
 */
using Torlavex.Analysis.Models;
using PluginCommon.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ViewModule.Enums;
using ViewModule.FileOperation.Options;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;

namespace ViewModule.FileOperation.Implementations
{
    public class Decompressor : DecompressorBase<DeCompressionOptions>
    {
        public override async Task Decompress()
        {
            try
            {
                // The base call must run first: it throws when no options were configured and
                // sets the cancellation source passed to extraction below.
                await base.Decompress();
                if (Option?.SourceNames is not null)
                {
                    // Task.WhenAll waits for every archive, and an exception from any archive's
                    // task reaches the catch blocks below.
                    await Task.WhenAll(Option?.SourceNames.Select(async archivePath =>
                    {
                        //sendBurialPoint
                        if (Option is null || Option.OperationMode.GetValueOrDefault() != OperationMode.UnzipNow)
                        {
                            // The selection event is skipped only when the mode is UnzipNow.
                            Option?.SendBurialPoint?.Invoke(new CustomEventData()
                            {
                                EventName = "e_file_ucp", Params = new CustomEventParams()
                                {
                                    { "step_name", "file_ucp_select" },
                                    { "requestId", Option?.RequestId},
                                }
                            });
                        }

                        var file = new ArchiveFile { FilePath = archivePath };
                        // If the items cannot be loaded or no password is obtained, this archive's
                        // task simply ends, so OperationCompleted is not invoked for it.
                        if (!await SevenZip.TryLoadArchiveItems(file, Option?.ValidatePassword, Option?.ValidateResult, Option?.Error)) return;

                        if (!await SevenZip.TryGetArchivePassword(file, Option?.ValidatePassword)) return;

                        // Option cannot be null here, because the base call has already thrown in
                        // that case. Each archive keeps its own folder, since the archives run at
                        // the same time.
                        string output;
                        switch (Option.OperationMode)
                        {
                            case OperationMode.DesktopDeCompress:
                            case OperationMode.DeCompressTo:
                            case OperationMode.ModuleDeCompressTo:
                            case OperationMode.PreviewUnzipNow:
                                // The folder sits beside the archive and takes its name without
                                // the extension, so "C:\a\b.zip" gives "C:\a\b". The result of the
                                // CreateDirectory extension is used as the output path.
                                output = Path.Combine(Path.GetDirectoryName(archivePath), Path.GetFileNameWithoutExtension(archivePath.Trim())).CreateDirectory();
                                break;
                            case OperationMode.DeCompressHere:
                                output = Path.GetDirectoryName(archivePath);
                                break;
                            default:
                                // Any other mode uses the caller-supplied Output, which may be
                                // null.
                                output = Option.Output?.Trim();
                                break;
                        }

                        // A false result means extraction failed. OpenAsZip has already reported
                        // the item, and this adds a general error.
                        if (!await OpenAsZip(file, archivePath, output?.Trim()))
                        {
                            Option?.Error?.Invoke("文件解压异常");
                            return;
                        }
                        // Cancellation is checked again before the finish, so a cancelled
                        // extraction is neither reported done nor followed by deleting the source.
                        CancellationTokenSource?.Token.ThrowIfCancellationRequested();
                        //sendBurialPoint
                        Option?.SendBurialPoint?.Invoke(new CustomEventData()
                        {
                            EventName = "e_file_ucp", Params = new CustomEventParams()
                            {
                                { "step_name", "file_ucp_finish" },
                                { "requestId", Option?.RequestId},
                            }
                        });
                        Option?.SendBurialPoint?.Invoke(new CustomEventData()
                        {
                            EventName = "decompress_finish"
                        });

                        // Each entry's archive-relative path is joined to the output folder, so
                        // entry "docs\r.txt" under "C:\a\b" gives "C:\a\b\docs\r.txt".
                        var itemPaths = file.ArchiveItems?.Select(k => Path.Combine(output, k.Path)).ToArray();
                        if (itemPaths is not null && itemPaths.Length > 0 && (Option?.IsExplore ?? false))
                            FileUtil.FocusFiles(itemPaths);

                        // The source is deleted only after a successful extraction that was not
                        // cancelled.
                        if (Option?.DeleteSourceFile ?? false) File.Delete(archivePath);
                        // It is invoked once for each archive that reaches this point.
                        Option?.OperationCompleted?.Invoke(true);
                    }));
                }
            }
            catch (OperationCanceledException)
            {
                Option?.SendBurialPoint?.Invoke(new CustomEventData()
                {
                    EventName = "file_ucp_cancel"
                });                
            }
            catch (Exception ex)
            {
                Option?.Exception?.Invoke(ex);
            }
        }

        private async ValueTask<bool> OpenAsZip(ArchiveFile file, string path, string output)
        {
            var status = true;
            try
            {
                // Progress is tagged with the archive path so that concurrent archives can be told
                // apart.
                await SevenZip.TryDecompress(file, output, info =>
                {
                    if (info.Percent is not null) Option?.Progress?.Invoke(info.Percent.Value, path);
                }, msg =>
                {
                    // Wrong-password messages are ignored here, so they neither mark the archive
                    // failed nor produce the corruption tip.
                    if (!msg.StartsWith("ERROR: Wrong password : "))
                    {
                        var tip = "这个压缩文件格式未知或者数据已经被损坏：" + Environment.NewLine + msg;
                        Option?.ItemCompleted?.Invoke(false, path, tip);
                        status = false;
                    }
                }, CancellationTokenSource?.Token, null, true);
                // A cancelled extraction is reported neither done nor failed; Decompress sends the
                // cancel. An item already reported failed is not reported done as well.
                CancellationTokenSource?.Token.ThrowIfCancellationRequested();
                if (status) Option?.ItemCompleted?.Invoke(true, path, output);
            }
            catch (OperationCanceledException)
            {
                // The exception is rethrown so that a cancel is not turned into a failed item by
                // the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Two HResult codes map to localized tips, and any other exception shows its own
                // message.
                var tip = ex.HResult switch
                {
                    //insufficient permissions
                    -2147024891 => Languages.Language.Instance.GetResourceValue("InsufficientPermissions"),
                    //file corrupted
                    -2146233088 => Languages.Language.Instance.GetResourceValue("FileCorrupted"),
                    _ => ex.Message
                };
                Option?.ItemCompleted?.Invoke(false, path, tip);
                status = false;
            }

            return status;
        }
    }
}
