/*
 * Plugin contract: Validate, LoadedResourceAsync, Run and ExecuteAsync, each of the last three
 * generic over a BasePluginOption subtype, plus a settable PluginInfos list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PluginCommon.Options;
using ViewModule.Models;

namespace ViewModule.Plugin;

public interface IPlugin
{
    Task<bool> Validate();

    ValueTask<bool> LoadedResourceAsync<T>(T option) where T : BasePluginOption;

    Task Run<T>(T option) where T : BasePluginOption;

    Task ExecuteAsync<TOption>(TOption option) where TOption : BasePluginOption;

    List<PluginInfo> PluginInfos { get; set; }
}
