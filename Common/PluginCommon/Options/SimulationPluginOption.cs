namespace PluginCommon.Options;

/// <summary>
/// Option of a plugin that names each file as it starts on it.
/// </summary>
public class SimulationPluginOption : BasePluginOption
{
    public Action<string> OperatingItem { get; set; }
}
