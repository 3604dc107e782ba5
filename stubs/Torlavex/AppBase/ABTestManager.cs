// Stand-in for the maker's SDK A/B test client (AppManager.ABTest): instead of the downloaded experiment
// config, the roles come from a local JSON file { "ExperimentName": "Role", ... }.
using Newtonsoft.Json;

namespace Torlavex.AppBase;

public class ABTestManager
{
    /// <summary>Setting: the roles file; by default abtest_roles.json beside the program.</summary>
    public static string RolesFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "abtest_roles.json");

    /// <summary>The role listed for the experiment; "A" when the file or the entry is missing. Never null.</summary>
    public string GetRole(string name)
    {
        if (!File.Exists(RolesFile))
            return "A";
        var roles = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(RolesFile));
        return roles != null && roles.TryGetValue(name, out var role) && role != null ? role : "A";
    }
}
