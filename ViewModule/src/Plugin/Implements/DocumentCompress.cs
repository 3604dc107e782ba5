/*
 * Gets a compression plugin ready and runs it. The plugin ships as a zip in a per-type workspace
 * folder. The zip's SHA-256 must match the PluginInfos entry whose PluginName matches; it is then
 * unpacked with SevenZip into an Extract subfolder, and the type named TargetTypeName is created
 * from LoadName by reflection. ExecuteAsync calls CompressAsync, which calls Validate (which calls
 * IsZipValid), then LoadedResourceAsync when validation fails, then Run. Created plugin instances
 * live in the container's shared IMemoryCache, keyed by TargetTypeName. Subclasses supply the
 * names and the workspace.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Common.Models;
using Common.Utils;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using PluginCommon.Interfaces;
using PluginCommon.Options;
using Prism.Ioc;
using ViewModule.Models;
using ViewModule.Structures;
using ViewModule.Utils;
using FileUtil = ViewModule.Utils.FileUtil;

namespace ViewModule.Plugin.Implements;

public abstract partial class DocumentCompress : IPlugin
{
    /// <summary>
    /// The cache comes from the container, so it is shared by every instance and subclass, and an
    /// entry keyed by TargetTypeName outlives this object.
    /// </summary>
    private readonly IMemoryCache _cache = ContainerLocator.Container.Resolve<IMemoryCache>();
    protected readonly HttpClient HttpClient;
    private readonly AppSettingInfo _appSettingInfo;

    protected DocumentCompress()
    {
        var factory = ContainerLocator.Container.Resolve<IHttpClientFactory>();
        _appSettingInfo = ContainerLocator.Container.Resolve<AppSettingInfo>();
        HttpClient = factory.CreateClient();
    }

    /// <summary>
    /// Subclasses build PluginName from this value; for example, "1.0.0" gives PdfImplement_v1.0.0,
    /// so Validate looks for PdfImplement_v1.0.0.zip.
    /// </summary>
    public virtual System.Version Version => new System.Version("1.0.0");
    public virtual string TargetTypeName { get; set; }
    public abstract string PluginName { get; }
    public abstract string LoadName { get; }
    public virtual string WorkSpace { get; set; } = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins");

    public virtual string BucketName { get; set; } = "windows-zip";

    /// <summary>
    /// For example, the Pdf subclass resolves this to Plugins\Pdf\Extract\PdfImplement.dll next to
    /// the executing assembly.
    /// </summary>
    public string LoadedLibrary => Path.Combine(WorkSpace, "Extract", LoadName);
    public List<PluginInfo> PluginInfos { get; set; }


    /// <summary>
    /// Any failed check wipes the whole workspace, removing both the zip and the extracted files. A
    /// null PluginInfos, an empty PluginName or no matching entry all count as a mismatch.
    /// </summary>
    public virtual bool IsZipValid(string zipPath)
    {
        var isValid = FileUtil.IsZipFileValid(zipPath);
        if (!isValid)
        {
            FileUtil.ForceDeleteAllFiles(WorkSpace);
            return false;
        }

        var zipSignature = FileUtil.ComputedHash(zipPath, SHA256.Create());
        var isEqual = PluginInfos?.FirstOrDefault(p => !string.IsNullOrEmpty(PluginName) && p.PluginName?.Equals(PluginName) ==
                                                       true)?.PluginHash?.Equals(zipSignature) == true;
        if (!isEqual)
            FileUtil.ForceDeleteAllFiles(WorkSpace);
        return isEqual;
    }

    /// <summary>
    /// 验证插件版本
    /// </summary>
    /// <returns></returns>
    public virtual async Task<bool> Validate()
    {
        // The result is true only when the zip exists, passes IsZipValid, and the plugin DLL
        // exists after any extraction.
        if (!Directory.Exists(WorkSpace))
            Directory.CreateDirectory(WorkSpace);

        var zipPath = Path.Combine(WorkSpace, $"{PluginName}.zip");
        var zipExists = File.Exists(zipPath);
        var isZipValid = false;
        //进行zip二次校验
        if (zipExists)
        {
            isZipValid = IsZipValid(zipPath);
        }

        if (zipExists && isZipValid)
        {
            var extractPath = Path.Combine(WorkSpace, "Extract");
            if (!Directory.Exists(extractPath))
                Directory.CreateDirectory(extractPath);

            // Extracted unless this plugin's own library is there already: the folder may hold
            // another plugin's files.
            if (!File.Exists(LoadedLibrary))
            {
                var file = new ArchiveFile { FilePath = zipPath };
                // Each SevenZip step runs only if the step before it returned true. Password
                // lookup comes before decompression because the archive may be encrypted.
                var result = await SevenZip.TryLoadArchiveItems(file);

                if (result) result = await SevenZip.TryGetArchivePassword(file);

                if (result) await SevenZip.TryDecompress(file, extractPath);
            }

            // Success is judged by the DLL on disk, not by the SevenZip results, so an existing
            // library counts even if extraction was skipped.
            return File.Exists(LoadedLibrary);
        }

        return false;
    }

    public virtual async Task Run<T>(T option) where T : BasePluginOption
    {
        option.Workspace = Path.Combine(WorkSpace, "Extract");
        IBasePluginCompress compress;
        // The instance is created once per TargetTypeName and reused from the cache on later runs,
        // even across separate DocumentCompress objects.
        if (!_cache.TryGetValue<IBasePluginCompress>(TargetTypeName, out var cachedCompress))
        {
            //加载并反射文档插件
            compress =
                AssemblyManager.Instance.CreateInstance<IBasePluginCompress>(LoadedLibrary, TargetTypeName);
            // An entry Size is given because a MemoryCache configured with a SizeLimit throws when
            // an entry has no size.
            _cache.Set(TargetTypeName, compress, new MemoryCacheEntryOptions { Size = 1 });
        }
        else compress = cachedCompress;
        await compress?.CompressAsync(option)!;
    }

    /// <summary>
    /// 异步压缩文档至指定目标类型。
    /// </summary>
    /// <typeparam name="T">压缩选项的类型，必须为 BasePluginOption 的派生类型。</typeparam>
    /// <param name="option">压缩操作的配置选项。</param>
    /// <returns>表示异步操作的任务。</returns>
    public virtual async Task CompressAsync<T>(T option) where T : BasePluginOption
    {
        option.Progress?.Invoke(2, "插件加载中...");
        // LoadedResourceAsync is only a fallback; if it reports false, the run stops without
        // calling Run.
        if (!await Validate())
        {
            if (!await LoadedResourceAsync(option))
                return;
        }

        await Run(option);
    }

    /// <summary>
    /// 执行异步文档压缩并管理后续操作。
    /// </summary>
    /// <typeparam name="T">压缩选项的类型，必须为 BasePluginOption 的派生类型。</typeparam>
    /// <param name="option">压缩操作的配置选项。</param>
    /// <returns>表示异步操作的任务。</returns>
    public async Task ExecuteAsync<T>(T option) where T : BasePluginOption
    {
        option.Workspace = Path.Combine(WorkSpace, "Extract");
        //等待文档压缩结束
        await CompressAsync(option);
        // The result files are shown in the file browser only when at least one file succeeded and
        // the IsExplore setting is on; a null SuccessFiles counts as none.
        if (option.SuccessFiles?.Count > 0 && _appSettingInfo.IsExplore)
        {
            var source = option.SuccessFiles?.ToArray();
            FileUtil.FocusFiles(source);
        }
    }
}
