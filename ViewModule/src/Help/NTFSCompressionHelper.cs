/*
 * Turns NTFS compression on or off for the files in a folder by running compact.exe with /c or /u,
 * /i to carry on past errors, and /s to include subfolders. Each call returns true only for exit
 * code 0; a missing folder, a nonzero exit or an exception returns false and writes a message to
 * the console instead of throwing.
 */
using System.Diagnostics;
using System.Text;

namespace ViewModule.Help;

public static class NTFSCompressionHelper
{
    /// <summary>
    /// 压缩文件夹中文件
    /// </summary>
    public static bool Compress(string path)
    {
        if (!Directory.Exists(path))
        {
            Console.WriteLine($"目录不存在: {path}");
            return false;
        }

        // A trailing backslash would sit right before the closing quote and escape it in Windows
        // argument parsing, so C:\data\ is passed as /s:"C:\data".
        var startInfo = CreateProcessStartInfo($"/c /i /s:\"{path.TrimEnd('\\')}\"");
        return ExecuteCompactCommand(startInfo);
    }

    /// <summary>
    /// 解压文件夹中文件
    /// </summary>
    public static bool Uncompress(string path)
    {
        if (!Directory.Exists(path))
        {
            Console.WriteLine($"目录不存在: {path}");
            return false;
        }

        var startInfo = CreateProcessStartInfo($"/u /i /s:\"{path.TrimEnd('\\')}\"");
        return ExecuteCompactCommand(startInfo);
    }

    /// <summary>
    /// 创建compact.exe调用参数
    /// </summary>
    private static ProcessStartInfo CreateProcessStartInfo(string arguments)
    {
        return new ProcessStartInfo
        {
            FileName = "compact.exe",
            Verb = "runas",
            Arguments = arguments,
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            UseShellExecute = false,
            RedirectStandardError = true
        };
    }

    /// <summary>
    /// 执行压缩命令并捕获输出和错误
    /// </summary>
    private static bool ExecuteCompactCommand(ProcessStartInfo startInfo)
    {
        try
        {
            // Redirection is set again here for any start info passed in, since
            // BeginOutputReadLine and BeginErrorReadLine throw unless their stream is redirected.
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            using var process = new Process { StartInfo = startInfo };

            var outputBuilder = new StringBuilder();
            var errorBuilder = new StringBuilder();

            // At end of stream Data is null, which appends only an empty line.
            process.OutputDataReceived += (_, e) => outputBuilder.AppendLine(e.Data);
            process.ErrorDataReceived += (_, e) => errorBuilder.AppendLine(e.Data);

            process.Start();
            // Reading both streams asynchronously before waiting keeps a full pipe from blocking
            // the child; the parameterless WaitForExit also waits for those reads to finish.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                Console.WriteLine($"执行 compact.exe 失败，ExitCode={process.ExitCode}，错误信息: {errorBuilder}");
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            // For example, a compact.exe that cannot be started makes Start throw, which lands
            // here.
            Console.WriteLine($"执行 compact.exe 异常: {ex.Message}");
            return false;
        }
    }
}
