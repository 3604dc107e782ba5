using Common.Enums;

namespace Common.Models;

/// <summary>
/// User settings, stored as JSON under the key "Setting". The settings screen copies its
/// same-named properties to and from this object.
/// </summary>
public class AppSettingInfo
{
    /// <summary>Open Explorer on the result when an operation ends.</summary>
    public bool IsExplore { get; set; }

    public bool IsAssociated { get; set; }

    /// <summary>Extensions, with a leading dot, registered to open with this program.</summary>
    public List<string> AssociatedFileFormat { get; set; }

    public DeCompressBehavior Behavior { get; set; }

    public bool IsRecommended { get; set; }
}
