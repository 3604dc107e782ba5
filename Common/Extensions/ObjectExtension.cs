using System.Reflection;

namespace Common.Extensions;

public static class ObjectExtension
{
    /// <summary>
    /// Copies every public readable property of the source to the target's public writable
    /// property of the same name, when the value's type fits. Other properties are left as they
    /// are.
    /// </summary>
    public static void CopyFrom(this object target, object source)
    {
        if (target == null || source == null) return;
        foreach (var from in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!from.CanRead || from.GetIndexParameters().Length > 0) continue;
            var to = target.GetType().GetProperty(from.Name, BindingFlags.Public | BindingFlags.Instance);
            if (to?.SetMethod is not { IsPublic: true } || to.GetIndexParameters().Length > 0 ||
                !to.PropertyType.IsAssignableFrom(from.PropertyType)) continue;
            to.SetValue(target, from.GetValue(source));
        }
    }
}
