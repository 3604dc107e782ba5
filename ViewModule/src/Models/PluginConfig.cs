/*
 * Shape of a JSON plugin configuration read with Newtonsoft.Json, where each lowercase key holds a
 * list of PluginInfo entries for one content kind.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ViewModule.Models;

public record PluginConfig
{
    [JsonProperty("pdf")]
    public List<PluginInfo> Pdf { get; set; }

    [JsonProperty("ppt")]
    public List<PluginInfo> Ppt { get; set; }
    
    [JsonProperty("word")]
    public List<PluginInfo> Word { get; set; }
    
    [JsonProperty("video")]
    public List<PluginInfo> Video { get; set; }
    
    /// <summary>
    /// A key missing from the JSON leaves its list null.
    /// </summary>
    [JsonProperty("idPhoto")]
    public List<PluginInfo> IdPhoto { get; set; }
}
