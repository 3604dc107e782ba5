/*
 * Builds a 7-Zip command line from CompressionOptions and runs it through SevenZip.Compress,
 * passing progress and errors back through the option callbacks. Compress first lets the base
 * check that Option is set. GetCommandLineParam then derives the archive path from Option.Output,
 * which at that point still holds the target folder, and Output is overwritten with that archive
 * path, so this order matters. After a run that was not cancelled it reports success, may pass the
 * archive to FileUtil.FocusFile, and sends finish events through SendBurialPoint.
 */
using Common.Enums;
using Common.Extensions;
using Common.Utils;
using Torlavex.Analysis.Models;
using System.Text;
using ViewModule.FileOperation.Options;
using ViewModule.Models;
using ViewModule.Utils;
using PluginCommon.Extensions;



namespace ViewModule.FileOperation.Implementations;

public class Compressor : CompressorBase<CompressionOptions>
{
    public override async Task Compress()
    {
        await base.Compress();
        // Sent for every mode except CompressNow, including when OperationMode is null.
        if (Option?.OperationMode != Enums.OperationMode.CompressNow)
        {
            Option?.SendBurialPoint?.Invoke(new CustomEventData()
            {
                EventName = "e_file_cp",
                Params = new CustomEventParams()
                {
                    {"step_name", "file_cp_select"},
                    {"requestId", Option?.RequestId}
                }
            });
        }

        // Must run before Output is overwritten: the package path combines the current Output
        // folder with the first source's name.
        var (commandLine, packageFile) = GetCommandLineParam();
        //重置压缩的时候判断包名是否重复
        Option.Output = packageFile;
        
        await SevenZip.Compress(commandLine,
            UpdateProgress,
            ReportError, Option.CancellationTokenSource.Token);
        
        // A cancelled compression ends here: it is neither reported done nor revealed.
        if (Option.CancellationTokenSource.IsCancellationRequested)
            return;
        Option?.OperationCompleted?.Invoke(true);

        if (AppSettingInfo.IsExplore && !string.IsNullOrEmpty(Option?.Output))
        {
            // With a split size (a positive one, as the command line takes), 7-Zip writes numbered
            // parts, so the first part is revealed: a.7z becomes a.7z.001.
            if (double.TryParse(Option.VolumeSize, out var v) && v > 0)
            {
                Option.Output += ".001";
            }
            FileUtil.FocusFile(Option?.Output);
        }
        

        Option?.SendBurialPoint?.Invoke(new CustomEventData()
        {
            EventName = "e_file_cp",
            Params = new CustomEventParams()
            {
                {"step_name", "file_cp_finish"},
                {"requestId", Option?.RequestId}
            }
        });
        
        Option?.SendBurialPoint?.Invoke(new CustomEventData()
        {
            EventName = "compress_finish",
            Params = new CustomEventParams()
            {
                {"compress_format", Option?.CompressFormat?.Name},
                {"compress_level", Option?.CompressLevel?.Level},
                {"exist_password", !string.IsNullOrEmpty(Option?.Password)},
            }
        });
    }

    private void ReportError(string error)
    {
        // A wrong-password line still reaches Exception but neither Error nor a failed completion;
        // any other line triggers all three.
        if (error.StartsWith("ERROR: Wrong password : ") == false)
        {
            Option?.Error?.Invoke(error);
            Option?.OperationCompleted?.Invoke(false);
        }

        Option?.Exception?.Invoke(new Exception("7z命令行解压输出错误：" + error));
    }

    private void UpdateProgress(ProgressInfo info)
    {
        // Lines without a percentage are ignored; the message shows Output, which already holds
        // the archive path.
        if (info.Percent != null)
            Option?.Progress?.Invoke(info.Percent.Value, "正在压缩到【" + Option?.Output + "】");
    }

    private (string CommandLine, string Package) GetCommandLineParam()
    {
        // An empty SourceNames gives an empty pair, but a null one does not, since null == false
        // is false.
        if (Option?.CompressFormat == null || Option?.SourceNames?.Any() == false)
            return ("", "");

        string packagePath = GetExportPackagePath();
        string formatAlias = Get7ZipFormatAlias(Option?.CompressFormat?.Name);
        var command = new StringBuilder(256);

        // For format 7z, archive C:\out\a.7z and source C:\a.txt this gives a -t7z "C:\out\a.7z"
        // "C:\a.txt"; the switches after the sources assume yes, send progress, errors and output
        // to stdout, and use 12 threads.
        command.Append($"a -t{formatAlias} \"{packagePath}\"");
        AppendSourcePaths(command);
        command.Append(" -y -bsp1 -bse1 -bso1 -mmt12");
        
        AppendVolumeOption(command);
        AppendCompressionLevelOption(command);
        AppendPasswordOption(command);
        AppendDeleteSourceOption(command);


        return (command.ToString(), packagePath);
    }

    /// <summary>
    /// Only bz2 and gz are matched, ignoring case; any other name passes with its own casing, and
    /// null becomes empty.
    /// </summary>
    private static string Get7ZipFormatAlias(string formatName)
    {
        //暂时将.bz2和.gz的格式改为bzip2、gzip（7zip命令行中指定的格式名）
        return formatName?.ToLowerInvariant() switch
        {
            "bz2" => "bzip2",
            "gz" => "gzip",
            _ => formatName ?? string.Empty
        };
    }

    private void AppendSourcePaths(StringBuilder command)
    {
        foreach (string source in Option?.SourceNames ?? Array.Empty<string>())
        {
            if (!string.IsNullOrEmpty(source))
            {
                command.Append($" \"{EscapePath(source)}\"");
            }
        }
    }

    /// <summary>
    /// Doubles each quote, so a"b becomes a""b; used for source paths and the password alike.
    /// </summary>
    private static string EscapePath(string path)
    {
        return path?.Replace("\"", "\"\"") ?? string.Empty;
    }

    private void AppendVolumeOption(StringBuilder command)
    {
        // A positive number adds a split: 100 gives -v100 followed by the unit's Description.
        // 7-Zip takes whole numbers only, so a fraction goes one unit down: 4.38 G gives -v4485M.
        if (double.TryParse(Option?.VolumeSize, out var volumeSize) && volumeSize > 0)
        {
            var unit = Option?.VolumeUnit?.Description ?? string.Empty;
            // A whole number, or a unit other than K, M or G, is left as is, and the cast drops
            // any fraction: 2.5 with unit B gives -v2B.
            if (volumeSize % 1 != 0 && unit.Length == 1 && "KMG".Contains(unit))
                (volumeSize, unit) = (volumeSize * 1024, "BKM"["KMG".IndexOf(unit)].ToString());
            command.Append($" -v{(long)volumeSize}{unit}");
        }
    }

    private void AppendCompressionLevelOption(StringBuilder command)
    {
        // A missing or negative level adds no switch; 5 gives -mx5.
        if (Option?.CompressLevel?.Level is int level && level >= 0)
        {
            command.Append($" -mx{level}");
        }
    }

    private void AppendPasswordOption(StringBuilder command)
    {
        if (!string.IsNullOrEmpty(Option?.Password))
        {
            command.Append(" -p\"" + EscapePath(Option?.Password) + "\"");
        }
    }

    private void AppendDeleteSourceOption(StringBuilder command)
    {
        // -sdel makes 7-Zip delete the source files once they are added.
        if (Option?.DeleteSourceFile ?? false)
            command.Append(" -sdel");
    }

    private string GetExportPackagePath()
    {
        if (Option?.SourceNames?.Any() == false) return string.Empty;
        string fileName = string.Empty;

        var input = Option?.SourceNames?.FirstOrDefault();
        // If the first source is neither an existing file nor a folder, the name stays empty and
        // the path built is Output itself.
        if (File.Exists(input))
        {
            string inputExtension = Path.GetExtension(input);
            string[] extensions = { ".xz", ".bz2", ".gz" };
            // The match is case-sensitive, so data.gz keeps its full name while data.GZ loses its
            // extension like any other file.
            if (extensions.Contains(inputExtension))//单独压缩gz、bz2、xz这几类文件的时候，直接使用原文件名
            {
                fileName = Path.GetFileName(input);
            }
            else
            {
                fileName = Path.GetFileNameWithoutExtension(input);//获取文件名,不包含后缀
            }
        }
        else if (Directory.Exists(input))
        {
            fileName = Path.GetFileName(input);
        }

        var pathWithoutExt = Path.Combine(Option?.Output, fileName.Trim());
        // With a split size 7-Zip writes name.ext.001, ..., so the name is taken when that first
        // part exists.
        var part = double.TryParse(Option?.VolumeSize, out var volumeSize) && volumeSize > 0 ? ".001" : "";
        // The slice cuts the last part.Length characters, the .001, so 7-Zip gets the path without
        // a part number; with no split the length is zero and nothing is cut.
        return pathWithoutExt.GenerateUniqueFileName(
            "." + Option?.CompressFormat?.Name + part)[..^part.Length];
    }
}
