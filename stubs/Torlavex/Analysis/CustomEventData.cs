// Stand-in for the maker's SDK analytics event models (Torlavex.Analysis.Models): an event name with
// named parameters.
namespace Torlavex.Analysis.Models;

public class CustomEventData
{
    public string EventName { get; set; }

    public CustomEventParams Params { get; set; }
}

public class CustomEventParams : Dictionary<string, object>
{
}
