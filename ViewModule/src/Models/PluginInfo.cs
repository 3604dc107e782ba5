using Newtonsoft.Json;

namespace ViewModule.Models;

/// <summary>
/// 插件信息
/// </summary>
public record PluginInfo
{
    /// <summary>
    /// 插件名称
    /// </summary>
    [JsonProperty("plugin_name")]
    public string? PluginName { get; set; }

    /// <summary>
    /// 插件hash
    /// </summary>
    [JsonProperty("plugin_hash")]
    public string PluginHash { get; set; }
}
