using System.Reflection;

namespace PluginCommon.Extensions;

public static class EnumExtension
{
    /// <summary>
    /// Reads a value from the attribute on an enum member, e.g. its Description; default when the
    /// member has no such attribute.
    /// </summary>
    public static TResult GetCustomAttribute<TResult, TAttr>(this Enum value, Func<TAttr, TResult> selector)
        where TAttr : Attribute
    {
        var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<TAttr>();
        return attribute == null ? default : selector(attribute);
    }
}
