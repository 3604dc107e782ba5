/*
 * Lists installed programs from the Uninstall registry keys, in the order 64-bit machine view,
 * 32-bit machine view, then current user, and yields each install folder only once. For each entry
 * it skips system components and entries without a display name. It takes the folder from
 * InstallLocation, or else from the icon's or uninstaller's folder, and keeps the entry only if
 * that folder exists. It then fills in an icon path and the folder's logical size, and for
 * NTFS-compressed folders the cluster-rounded on-disk size from kernel32. Enumeration is lazy, and
 * each registry key is disposed when iteration finishes or the enumerator is disposed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ViewModule.Models;

namespace ViewModule.Utils
{
    internal class SoftwareEnumerator
    {
        /// <summary>
        /// Only the sectors per cluster and bytes per sector are used, to compute the cluster size.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool GetDiskFreeSpace(
            string lpRootPathName,
            out uint sectorsPerCluster,
            out uint bytesPerSector,
            out uint numberOfFreeClusters,
            out uint totalNumberOfClusters);

        /// <summary>
        /// Returns the low 32 bits of the on-disk size and puts the high 32 bits in lpFileSizeHigh.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        static extern int GetCompressedFileSize(
            string lpFileName,
            out int lpFileSizeHigh);

        /// <summary>
        /// The first view that reports a folder wins: an entry found under both the 64-bit and
        /// 32-bit views is yielded from the 64-bit view only. The set uses the default ordinal
        /// comparer, so C:\App and c:\app count as different folders.
        /// </summary>
        public static IEnumerable<SoftwareInfo> GetInstalledSoftware()
        {
            var installPaths = new HashSet<string>();

            foreach (var software in GetRegistrySoftware(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                if (installPaths.Add(software.InstallPath))
                    yield return software;
            }

            foreach (var software in GetRegistrySoftware(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                if (installPaths.Add(software.InstallPath))
                    yield return software;
            }

            foreach (var software in GetRegistrySoftware(RegistryHive.CurrentUser, RegistryView.Default))
            {
                if (installPaths.Add(software.InstallPath))
                    yield return software;
            }
        }

        private static IEnumerable<SoftwareInfo> GetRegistrySoftware(RegistryHive hive, RegistryView view)
        {
            string[] uninstallPaths =
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            };

            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            {
                foreach (var path in uninstallPaths)
                {
                    foreach (var software in GetSoftwareFromRegistry(baseKey, path))
                    {
                        yield return software;
                    }
                }
            }
        }

        private static IEnumerable<SoftwareInfo> GetSoftwareFromRegistry(RegistryKey baseKey, string subKey)
        {
            using (var key = baseKey.OpenSubKey(subKey))
            {
                // A missing Uninstall key yields nothing rather than failing.
                if (key == null) yield break;

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    using (var softwareKey = key.OpenSubKey(subKeyName))
                    {
                        if (softwareKey == null) continue;

                        // Entries marked SystemComponent = 1 are skipped.
                        if (softwareKey.GetValue("SystemComponent")?.ToString() == "1") continue;

                        var displayName = softwareKey.GetValue("DisplayName")?.ToString() ?? "";
                        if (string.IsNullOrEmpty(displayName)) continue;

                        var displayIcon = softwareKey.GetValue("DisplayIcon")?.ToString().Trim('"') ?? "";
                        if (!string.IsNullOrEmpty(displayIcon))
                        {
                            displayIcon = NormalizeDisplayIcon(displayIcon);
                        }

                        // InstallLocation is preferred; without it the icon's folder is tried
                        // before the uninstaller's. Example: no InstallLocation and DisplayIcon
                        // "C:\Tools\x.exe,0" normalize to C:\Tools\x.exe, giving C:\Tools.
                        var installPath = softwareKey.GetValue("InstallLocation")?.ToString().Trim('"') ?? "";
                        if (string.IsNullOrEmpty(installPath))
                        {
                            var uninstallString = softwareKey.GetValue("UninstallString")?.ToString().Trim('"') ?? "";

                            if (!string.IsNullOrEmpty(displayIcon))
                            {
                                installPath = Path.GetDirectoryName(displayIcon);
                            }
                            else if (!string.IsNullOrEmpty(uninstallString))
                            {
                                installPath = Path.GetDirectoryName(uninstallString);
                            }
                        }

                        // An empty path fails Directory.Exists, so entries with no usable folder
                        // are dropped here.
                        if (Directory.Exists(installPath))
                        {
                            var software = new SoftwareInfo
                            {
                                Name = subKeyName,
                                DisplayName = displayName,
                                Version = softwareKey.GetValue("DisplayVersion") as string,
                                Publisher = softwareKey.GetValue("Publisher") as string,
                                InstallPath = Path.GetFullPath(installPath).TrimEnd('\\'),
                                IconPath = displayIcon,
                                IsCompressed = IsFolderCompressed(installPath)
                            };

                            if (string.IsNullOrEmpty(software.IconPath) && !string.IsNullOrEmpty(software.InstallPath))
                            {
                                software.IconPath = GetDefaultIconPath(software.InstallPath);
                            }

                            if (!string.IsNullOrEmpty(software.InstallPath))
                            {
                                software.FolderSize = GetFolderSizeParallel(software.InstallPath);

                                // OccupiedDiskSize is set only for compressed folders; otherwise
                                // it keeps its default.
                                if (IsFolderCompressed(installPath))
                                {
                                    software.OccupiedDiskSize = GetFolderActualDiskUsage(software.InstallPath);
                                }
                            }

                            yield return software;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips an icon index after a comma, removes quotes, expands environment variables and
        /// keeps only .exe, .dll or .ico paths; anything else becomes null. Example: after the
        /// caller trims the leading quote, %ProgramFiles%\App\app.exe",0 loses ",0", then the
        /// trailing quote, and then expands to the full path. A comma at index 0 is not cut.
        /// </summary>
        private static string NormalizeDisplayIcon(string displayIcon)
        {
            if (string.IsNullOrWhiteSpace(displayIcon)) return null;

            var comma = displayIcon.IndexOf(',');
            if (comma > 0) displayIcon = displayIcon.Substring(0, comma);

            displayIcon = displayIcon.Trim('"');
            displayIcon = Environment.ExpandEnvironmentVariables(displayIcon);

            var ext = Path.GetExtension(displayIcon).ToLower();
            if (ext == ".exe" || ext == ".dll" || ext == ".ico")
                return displayIcon;

            return null;
        }

        /// <summary>
        /// Tries, in order, Application.exe, App.exe, then an exe named after the folder, then the
        /// same three names as dll, and finally the first top-level exe. The folder-named candidate
        /// uses GetFileNameWithoutExtension, so a folder named My.App gives My.exe.
        /// </summary>
        private static string GetDefaultIconPath(string installPath)
        {
            if (string.IsNullOrEmpty(installPath)) return null;

            var exeCandidates = new[]
            {
                Path.Combine(installPath, "Application.exe"),
                Path.Combine(installPath, "App.exe"),
                Path.Combine(installPath, Path.GetFileNameWithoutExtension(installPath) + ".exe")
            };

            var dllCandidates = new[]
            {
                Path.Combine(installPath, "Application.dll"),
                Path.Combine(installPath, "App.dll"),
                Path.Combine(installPath, Path.GetFileNameWithoutExtension(installPath) + ".dll")
            };

            foreach (var candidate in exeCandidates)
            {
                if (File.Exists(candidate))
                    return candidate;
            }

            foreach (var candidate in dllCandidates)
            {
                if (File.Exists(candidate))
                    return candidate;
            }

            // Directory.GetFiles does not guarantee any order, so this first file is whichever the
            // file system returns first.
            var possibleExes = Directory.GetFiles(installPath, "*.exe", SearchOption.TopDirectoryOnly);
            if (possibleExes.Length > 0)
                return possibleExes[0];

            return null;
        }

        /// <summary>
        /// Sums logical file lengths in parallel. Interlocked is needed because several threads add
        /// at once, and unreadable files and folders are skipped.
        /// </summary>
        public static long GetFolderSizeParallel(string folderPath)
        {
            if (!Directory.Exists(folderPath)) return 0;

            long size = 0;
            // EnumerationOptions skips inaccessible entries by default, which is how unreadable
            // folders are passed over without an exception.
            Parallel.ForEach(Directory.EnumerateFiles(folderPath, "*", new EnumerationOptions { RecurseSubdirectories = true }), file =>
            {
                try
                {
                    Interlocked.Add(ref size, new FileInfo(file).Length);
                }
                catch { }
            });

            return size;
        }

        /// <summary>
        /// Adds the cluster-rounded on-disk size of each file and skips files that fail and folders
        /// that can't be read.
        /// </summary>
        public static long GetFolderActualDiskUsage(string folderPath)
        {
            if (!Directory.Exists(folderPath)) return 0;

            long totalUsage = 0;
            var files = Directory.EnumerateFiles(folderPath, "*", new EnumerationOptions { RecurseSubdirectories = true });

            foreach (var file in files)
            {
                try
                {
                    long fileSizeOnDisk = GetFileSizeOnDisk(file);
                    totalUsage += fileSizeOnDisk;
                }
                catch (Exception)
                {
                }
            }

            return totalUsage;
        }

        public static long GetFileSizeOnDisk(string filePath)
        {
            if (!File.Exists(filePath)) return 0;

            // Cluster size comes from the volume root, for example 8 sectors of 512 bytes giving
            // 4096.
            string root = Path.GetPathRoot(filePath);
            GetDiskFreeSpace(root, out uint sectorsPerCluster, out uint bytesPerSector, out _, out _);
            uint clusterSize = sectorsPerCluster * bytesPerSector;

            int fileSizeLow = GetCompressedFileSize(filePath, out int fileSizeHigh);
            // The low word is cast to uint so that its top bit is not sign-extended; a high word
            // of 1 and a low word of -1 give 0x1FFFFFFFF.
            long compressedSize = ((long)fileSizeHigh << 32) | (uint)fileSizeLow;

            // A zero result, from an empty file or a failed call, falls back to the logical
            // length.
            if (compressedSize == 0)
            {
                compressedSize = new FileInfo(filePath).Length;
            }

            // Rounds up to whole clusters: 5000 bytes with 4096-byte clusters give 2 clusters,
            // that is 8192; a zero-length file gives 0.
            long clusterCount = (compressedSize + clusterSize - 1) / clusterSize;
            return clusterCount * clusterSize;
        }

        /// <summary>
        /// Returns false on non-NTFS drives and on any error, such as a missing path.
        /// </summary>
        public static bool IsFolderCompressed(string folderPath)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(folderPath));
                if (!drive.DriveFormat.Equals("NTFS", StringComparison.OrdinalIgnoreCase))
                    return false;

                FileAttributes attributes = File.GetAttributes(folderPath);
                return (attributes & FileAttributes.Compressed) == FileAttributes.Compressed;
            }
            catch
            {
                return false;
            }
        }
    }
}
