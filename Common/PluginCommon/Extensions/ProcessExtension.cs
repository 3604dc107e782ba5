using System.Diagnostics;

namespace PluginCommon.Extensions;

public static class ProcessExtension
{
    /// <summary>Waits until the process has exited.</summary>
    public static Task WaitForExistAsync(this Process process) => process.WaitForExitAsync();
}
