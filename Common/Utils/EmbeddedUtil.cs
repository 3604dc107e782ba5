using System.Reflection;

namespace Common.Utils
{
    public static class EmbeddedUtil
    {
        /// <summary>
        /// The text (UTF-8) of the embedded resource <paramref name="resourceName"/> in the assembly
        /// named <paramref name="assemblyName"/>; an empty string when the assembly has no such
        /// resource.
        /// </summary>
        public static async Task<string> GetFileJson(string assemblyName, string resourceName)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                           ?? Assembly.Load(new AssemblyName(assemblyName));
            await using var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
                return string.Empty;
            using var reader = new StreamReader(stream);
            return await reader.ReadToEndAsync();
        }
    }
}
