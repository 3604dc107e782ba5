using System.Reflection;

namespace ViewModule.Utils;

/// <summary>
/// Loads plugin assemblies from disk and creates their types.
/// </summary>
public class AssemblyManager
{
    private static readonly Lazy<AssemblyManager> Lazy = new(() => new AssemblyManager());

    public static AssemblyManager Instance => Lazy.Value;

    /// <summary>
    /// Loads the DLL (its dependencies are looked up beside it) and creates the type named by its
    /// short or full name through its parameterless constructor. Null when no such type exists.
    /// </summary>
    public T CreateInstance<T>(string dllPath, string typeName) where T : class
    {
        var assembly = Assembly.LoadFrom(dllPath);
        var type = assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        return type is null ? null : Activator.CreateInstance(type) as T;
    }
}
