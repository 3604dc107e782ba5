using Common.Models;
using Common.Utils;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using PluginCommon.Enums;
using PluginCommon.Options;
using Prism.Ioc;
using ViewModule.Enums;
using ViewModule.Plugin;
using ViewModule.ViewModels;
using ViewModule.Views;
using VipUnit.Card;
using VipUnit.Extensions;

namespace ViewModule.Utils;

/// <summary>
/// Runs the job that the command line or the Explorer context menu asks for.
/// </summary>
public static class AppContextMenuUtil
{
    /// <summary>
    /// The command ZipAnomalyDetection sends to open an archive in the previewer.
    /// </summary>
    private const string FileMonitorOpen = "file_monitorOpen";

    /// <summary>
    /// Runs the job GetJob finds; with no job the main window is made visible. The operations end
    /// the program when they finish and the main window is still hidden.
    /// </summary>
    public static async void ProcessContextMenuTask(string[] args, ContextMenuCommandData data)
    {
        var (mode, files) = GetJob(args, data);
        if (mode == OperationMode.None)
            ApplicationInfo.Instance.Visible = true;
        else
            await RunAsync(mode, files);
    }

    /// <summary>
    /// data (the JSON form) wins over args. Without it, args are a command (an OperationMode
    /// member's name or file_monitorOpen) followed by the files, or bare archive paths to preview.
    /// Mode is None when the command is unknown or there are no files.
    /// </summary>
    public static (OperationMode Mode, string[] Files) GetJob(string[] args, ContextMenuCommandData data)
    {
        var (command, files) = data is not null ? (data.Command, data.Arguments)
            : args?.Length > 0 && ModeOf(args[0]) != OperationMode.None ? (args[0], args[1..])
            : (FileMonitorOpen, args);
        return files?.Length > 0 ? (ModeOf(command), files) : (OperationMode.None, files);
    }

    /// <summary>
    /// Only the exact names count, so a path never reads as a command (Enum.TryParse takes numbers).
    /// </summary>
    private static OperationMode ModeOf(string command) =>
        command == FileMonitorOpen ? OperationMode.FilePreview
        : Enum.GetNames<OperationMode>().Contains(command) ? Enum.Parse<OperationMode>(command)
        : OperationMode.None;

    private static async Task RunAsync(OperationMode mode, string[] files)
    {
        var folder = Path.GetDirectoryName(files[0]);
        switch (mode)
        {
            case OperationMode.FilePreview:
                await WinTypeDialog.ShowDialog<FilePreviewerView, FilePreviewerViewModel>(null, null,
                    new DialogInfo { IsDragElement = true }, s => s.FilePath = files[0]).GetResultAsync<bool>();
                if (!WindowUtil.IsOpenWindow<HomePageView>(p => (int)p.Opacity == 1))
                    Environment.Exit(0);
                break;
            case OperationMode.DeCompressToCustom:
                var dialog = new SelectFolderDialog();
                if (!dialog.ShowDialog())
                    Environment.Exit(0);
                await OperationUtil.DeCompressAsync(files, dialog.Folder, mode);
                break;
            // The decompressor itself picks the folder for the modes that extract next to the
            // archive or into a folder named after it; the others extract into the archive's folder.
            case OperationMode.DesktopDeCompress or OperationMode.DeCompressTo or OperationMode.DeCompressHere
                or OperationMode.ModuleDeCompressTo or OperationMode.PreviewUnzipNow or OperationMode.UnzipNow:
                await OperationUtil.DeCompressAsync(files, folder, mode);
                break;
            case OperationMode.Compress or OperationMode.CompressNow or OperationMode.ModuleCompress:
                await OperationUtil.CompressAsync(files, folder, mode: mode);
                break;
            // Image compression needs the screen's choices: its dialog opens over the main window.
            case OperationMode.ImageCompress:
                ApplicationInfo.Instance.Visible = true;
                await Dialog.Show<ImageCompressView>("HomePage")
                    .Initialize<ImageCompressViewModel>(s => s.FileNames = files)
                    .GetResultAsync<bool>();
                break;
            case OperationMode.PdfCompress:
                await OperationUtil.FileOperateAsync(files, Plugin("Pdf"), new PdfPluginOption(), vipSource: "右键Pdf压缩");
                break;
            case OperationMode.WordCompress:
                await OperationUtil.FileOperateAsync(files, Plugin("Word"), new WordPluginOption(), vipSource: "右键Word压缩");
                break;
            case OperationMode.PptCompress:
                await OperationUtil.FileOperateAsync(files, Plugin("Ppt"), new PptPluginOption(), vipSource: "右键Ppt压缩");
                break;
            case OperationMode.VideoCompress:
                // The video screen's defaults: MP4, and 标清 when no resolution is chosen.
                var video = Plugin("Video");
                video.PluginInfos = ApplicationInfo.Instance.PluginConfig?.Video;
                await OperationUtil.FileOperateAsync(files, video,
                    new VideoPluginOption { Output = folder, Resolution = ResolutionMode.标清, Format = VideoFormat.MP4 },
                    vipSource: "右键视频压缩");
                break;
        }
    }

    private static IPlugin Plugin(string name) => ContainerLocator.Container.Resolve<IPlugin>(name);
}
