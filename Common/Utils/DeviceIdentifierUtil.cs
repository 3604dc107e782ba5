using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Common.Utils
{
    /// <summary>
    /// A stable id of this machine: the SHA-256 (hex) of the machine id Windows keeps in the
    /// registry (MachineGuid), or of /etc/machine-id elsewhere. It stays the same across starts
    /// and users, and changes only when the system is reinstalled.
    /// </summary>
    public static class DeviceIdentifierUtil
    {
        private static readonly Lazy<string> Lazy = new(() =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(ReadMachineId()))).ToLowerInvariant());

        public static string DeviceId => Lazy.Value;

        private static string ReadMachineId()
        {
            if (!OperatingSystem.IsWindows())
                return File.ReadAllText("/etc/machine-id").Trim();
            // The 64-bit view, because a 32-bit process would otherwise be redirected to
            // WOW6432Node, which holds no MachineGuid.
            using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            return (string)key.GetValue("MachineGuid");
        }
    }
}
