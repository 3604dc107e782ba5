/*
 * Runs the bundled 7z.exe as a hidden child process to list, test, extract, delete, add, rename
 * and compress archive entries. Each public method builds an argument string, quoting paths
 * through Quote, and starts the process with all three streams redirected. When a password is
 * known it writes it to stdin, then reads output through GetOutputOrErrorLines, which turns
 * 7-Zip's text into collected lines, progress and error callbacks. ArchiveFile carries state
 * between calls, so order matters: TryLoadArchiveItems sets ItemsLoaded and Password,
 * TryGetArchivePassword needs ItemsLoaded and sets PasswordLoaded, and TryDecompress and
 * TryExtractFiles throw unless both flags are set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ViewModule.Const;
using ViewModule.Extensions;
using ViewModule.Models;
using ViewModule.Structures;

namespace ViewModule.Utils
{
    public static class SevenZip
    {
        /// <summary>
        /// Chooses the folder by the bitness of the operating system, not of this process; on
        /// 64-bit Windows this gives BaseDirectory\SevenZip\x64\7z.exe.
        /// </summary>
        private static string ExecutablePath
        {
            get
            {
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                var architecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
                return Path.Combine(baseDir, "SevenZip", architecture, "7z.exe");
            }
        }

        /// <summary>
        /// UseShellExecute must be false for stream redirection to work. Stdin is redirected so a
        /// password can be typed into 7-Zip's prompt, and stdout and stderr are redirected so they
        /// can be parsed.
        /// </summary>
        private static ProcessStartInfo CreateStartInfo(string command)
        {
            return new ProcessStartInfo
            {
                FileName = ExecutablePath,
                Arguments = command,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
        }
        /// <summary>
        /// Wraps a value in double quotes so paths with spaces stay one argument, for example C:\my
        /// files\a.zip becomes "C:\my files\a.zip". A value that itself contains a double quote
        /// cannot be wrapped this way, so it is rejected with ArgumentException. A null value
        /// becomes an empty quoted argument.
        /// </summary>
        private static string Quote(string value)
        {
            if (value != null && value.IndexOf('"') >= 0)
                throw new ArgumentException("Command-line argument must not contain a double quote.", nameof(value));
            return $"\"{value}\"";
        }

        /// <summary>
        /// Returns false for a null or uncancelled token. Once cancellation is requested it tries
        /// to kill the process and returns true even if Kill throws, for example because the
        /// process has already exited; the exception is only written to the console.
        /// </summary>
        private static bool CheckStopAndKillProcess(Process p, CancellationToken? token)
        {
            if (token?.IsCancellationRequested == true)
            {
                try
                {
                    p.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Collects the non-blank segments of one redirected stream; a segment ends at a line end or
        /// at a backspace, with which 7-Zip rewrites its percent in place. The "Everything is Ok" or
        /// SpecialWord.SubItemErrors segment is added and then ends reading, as do end of stream and
        /// cancellation. "ERROR: " and "WRONG: " segments go to reportErrorAction. Other stdout
        /// segments become progress, and other stderr segments are only collected. The reader is
        /// disposed afterwards, so each stream can be read once per process.
        /// </summary>
        private static async Task<List<string>> GetOutputOrErrorLines(Process p, bool isOutput, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken? token)
        {
            List<string> lines = new List<string>();
            StreamReader reader = isOutput ? p.StandardOutput : p.StandardError;
            while (true)
            {
                string line = await ReadSegmentAsync(reader);
                if (line == null)
                {
                    break;
                }
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                lines.Add(line);
                if (line == SpecialWord.EverythingIsOk)
                    break;
                if (line.StartsWith(SpecialWord.SubItemErrors))
                {
                    break;
                }
                if (line.StartsWith("ERROR: ") || line.StartsWith("WRONG: "))
                    reportErrorAction?.Invoke(line);
                else
                    if (isOutput)
                    updateProgressAction?.Invoke(new ProgressInfo(line));

                // Cancellation is checked after each segment, so a process is killed at its next
                // percent or line; a silent one is not killed until it prints again.
                if (CheckStopAndKillProcess(p, token))
                {
                    break;
                }
            }
            reader.Dispose();
            return lines;
        }

        /// <summary>
        /// Reads up to a '\n', '\r' or '\b', which is left out; null at the end of the stream.
        /// </summary>
        private static async Task<string> ReadSegmentAsync(StreamReader reader)
        {
            // Reads one character at a time so that backspace-separated percent updates are seen
            // as they arrive rather than only at the next newline. A "\r\n" pair or a run of
            // backspaces yields empty segments between terminators, which the caller skips:
            // "12%\b\b\b\b" yields "12%" and then three empty strings.
            var segment = new StringBuilder();
            var buffer = new char[1];
            while (await reader.ReadAsync(buffer, 0, 1) == 1)
            {
                if (buffer[0] is '\n' or '\r' or '\b')
                    return segment.ToString();
                segment.Append(buffer[0]);
            }
            // Text left over at the end of the stream without a terminator is still returned, and
            // null is returned only when nothing remains, so the caller can tell end of stream
            // from an empty segment.
            return segment.Length > 0 ? segment.ToString() : null;
        }

        /// <summary>
        /// 获取压缩包文件列表
        /// </summary>
        public static async Task<bool> TryLoadArchiveItems(this ArchiveFile archiveFile, Func<int, ValueTask<string>> inputPasswordFunc = null, Action<Common.Enums.PasswordValidateType> validateResult = null, Action<string> error = null)
        {
            // Any exception, including a rejected path in Quote, ends as false rather than
            // propagating.
            try
            {
                // A file whose items are already loaded is not listed again.
                if (archiveFile?.ItemsLoaded == true) return true;

                // Counts the passwords asked for so far; it is passed to inputPasswordFunc so the
                // prompt can tell a first request from a retry.
                int inputsPasswordTimes = 0;
                string password = archiveFile?.Password;

                while (true)
                {
                    // The l command with -slt produces the technical listing that LoadItems
                    // parses, and -sccWIN sets the console charset.
                    var command = $"l {Quote(archiveFile?.FilePath)} -slt -sccWIN";

                    // The code page switch is added only for .zip files in this listing, while the
                    // other commands add it for any extension.
                    if (Path.GetExtension(archiveFile.FilePath).ToLower().Equals(".zip") && !string.IsNullOrEmpty(archiveFile?.CodePage))
                        command += $" -mcp={archiveFile?.CodePage}";

                    using (Process p = new Process())
                    {
                        p.StartInfo = CreateStartInfo(command);
                        p.Start();
                        // When no password is known an empty line is written, so a password prompt
                        // from 7-Zip receives a line of input.
                        p.StandardInput.WriteLineAsync(password ?? "");

                        // 读取标准输出流
                        var outputLines = await GetOutputOrErrorLines(p, true, null, null, null);

                        // 读取错误流
                        var errorLines = await GetOutputOrErrorLines(p, false, null, null, null);

                        //进程和异步流操作
                        await p.WaitForExitAsync();

                        // A file that 7-Zip cannot open as an archive is reported through error
                        // with a localized message, and no password is asked for.
                        if (errorLines.Any(line => line.Contains(SpecialWord.CannotOpenAsArchive)))
                        {
                            error?.Invoke(Languages.Language.Instance.GetResourceValue("FileCorrupted"));
                            return false;
                        }
                        else if (errorLines.Any(line => line.Contains(SpecialWord.WrongPasswordToOpen)))
                        {
                            // Error is reported only on a retry, because on the first pass the
                            // failing password came from the file or was absent rather than from
                            // the user.
                            if (inputsPasswordTimes > 0)
                                validateResult?.Invoke(Common.Enums.PasswordValidateType.Error);

                            if (inputPasswordFunc != null)
                                password = await inputPasswordFunc(inputsPasswordTimes);

                            inputsPasswordTimes++;
                            // A null or blank answer ends the loop with Cancel. Example: the first
                            // listing fails, the prompt with count 0 returns "abc", the count
                            // becomes 1, the listing runs again with "abc" and, if it succeeds,
                            // the file keeps "abc".
                            if (!string.IsNullOrWhiteSpace(password))
                            {
                                continue;
                            }
                            else
                            {
                                validateResult?.Invoke(Common.Enums.PasswordValidateType.Cancel);
                                return false;
                            }
                        }

                        //开始加载内容
                        archiveFile.Password = password;

                        // Items are built from stdout only, since the listing text goes there.
                        archiveFile.LoadItems(outputLines);

                        archiveFile.ItemsLoaded = true;
                        // A non-null password marks the archive as encrypted and its password as
                        // known, so TryGetArchivePassword will return at once; without one,
                        // PasswordLoaded stays as it was.
                        if (password != null)
                            archiveFile.Encrypted = archiveFile.PasswordLoaded = true;

                        validateResult?.Invoke(Common.Enums.PasswordValidateType.Ok);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取压缩包密码
        /// </summary>
        public static Task<bool> TryGetArchivePassword(this ArchiveFile archiveFile, Func<int, ValueTask<string>> inputPasswordFunc = null)
        {
            // Runs on the thread pool; the missing-items exception surfaces through the returned
            // task.
            return Task.Run(async () =>
            {
                if (!archiveFile.ItemsLoaded)
                    throw new Exception("请先调用TryLoadArchiveItems初始化");
                if (archiveFile.PasswordLoaded)
                    return true;

                // Tests the encrypted item with the smallest packed size so checking a password
                // costs the least work. A null item list or no encrypted item leads to the else
                // branch, which treats the archive as needing no password.
                var leastItem = archiveFile.AllFileItems?
                    .OrderBy(item => item.PackedSize)
                    .FirstOrDefault(item => item.Encrypted);

                if (leastItem != null)
                {
                    int inputsPasswordTimes = 0;
                    while (true)
                    {
                        if (inputPasswordFunc != null)
                        {
                            string password = await inputPasswordFunc(inputsPasswordTimes);
                            inputsPasswordTimes++;
                            // Only null cancels here; unlike TryLoadArchiveItems, an empty or
                            // blank answer is tried as a password.
                            if (password == null)
                                return false;

                            // The t command tests just that one item, selected with the -i!
                            // include switch.
                            var command = $"t {Quote(archiveFile.FilePath)} -i!{Quote(leastItem.Path)} -sccWIN";

                            using (Process p = new Process())
                            {
                                p.StartInfo = CreateStartInfo(command);

                                p.Start();

                                await p.StandardInput.WriteLineAsync(password);

                                // 读取错误流
                                var errorLines = await GetOutputOrErrorLines(p, false, null, null, null);

                                await p.WaitForExitAsync();

                                //根据标准错误流判断是否成功
                                // Zip reports "Wrong password : item", 7z "Data Error in encrypted
                                // file. Wrong password? : item".
                                if (!errorLines.Any(line => line.StartsWith(SpecialWord.WrongPasswordWithItem) || line.Contains("Wrong password?")))
                                {
                                    // The password is stored only after a test without
                                    // wrong-password lines; otherwise the loop asks again with a
                                    // higher count.
                                    archiveFile.Password = password;
                                    archiveFile.PasswordLoaded = true;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // With no encrypted item there is nothing to ask for, so the password is
                    // marked as known.
                    archiveFile.PasswordLoaded = true;
                    return true;
                }
            });
        }

        /// <summary>
        /// 解压压缩包
        /// </summary>
        public static Task TryDecompress(this ArchiveFile archiveFile, string outputDirPath, Action<ProgressInfo> updateProgressAction = null, Action<string> reportErrorAction = null, CancellationToken? token = null, string[] includeFilters = null, bool waitForExit = false)
        {
            return Task.Run(async () =>
            {
                if (!archiveFile.ItemsLoaded)
                    throw new Exception("请先调用TryLoadArchiveItems初始化文件列表");
                if (!archiveFile.PasswordLoaded)
                    throw new Exception("请先调用TryGetArchivePassword加载密码");

                // The x command keeps folder paths. -y answers prompts with yes, -aou renames
                // extracted files that clash with existing ones, and -bsp1, -bse1 and -bso1 send
                // progress, errors and messages to stdout. That is why "ERROR: " lines reach
                // reportErrorAction from the stdout reader. -bb3 asks for the most detailed log.
                var command = $"x {Quote(archiveFile.FilePath)} -o{Quote(outputDirPath)} -y -aou -bsp1 -bse1 -bso1 -bb3 -mmt12 -sccWIN";

                if (!string.IsNullOrEmpty(archiveFile.CodePage))
                    command += $" -mcp={archiveFile.CodePage}";

                // Each filter adds its own include switch: filters "a.txt" and "docs\*" give ...
                // -i!"a.txt" -i!"docs\*".
                if (includeFilters != null)
                    command = includeFilters.Aggregate(command, (current, filter) => $"{current} -i!{Quote(filter)}");

                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();

                    // Nothing is written to stdin when the password is null.
                    if (archiveFile.Password != null)
                        await p.StandardInput.WriteLineAsync(archiveFile.Password);

                    // Stderr is drained alongside stdout. The task completes when both readers have
                    // stopped, that is when stdout reading stops and stderr has closed.
                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, token);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, token);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            });
        }

        /// <summary>
        /// Same flow as TryDecompress, but the e command writes every file straight into
        /// outputDirPath without its folder path, and -r searches subfolders for the include
        /// filters.
        /// </summary>
        public static Task TryExtractFiles(ArchiveFile archiveFile, string outputDirPath, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken? token, string[] includeFilters = null)
        {
            return Task.Run(async () =>
            {
                if (!archiveFile.ItemsLoaded)
                    throw new Exception("请先调用TryLoadArchiveItems初始化文件列表");
                if (!archiveFile.PasswordLoaded)
                    throw new Exception("请先调用TryGetArchivePassword加载密码");

                var command = $"e {Quote(archiveFile.FilePath)} -o{Quote(outputDirPath)} -r -y -aou -bsp1 -bse1 -bso1 -bb3 -mmt12 -sccWIN";

                if (!string.IsNullOrEmpty(archiveFile.CodePage))
                    command += $" -mcp={archiveFile.CodePage}";

                if (includeFilters != null)
                    command = includeFilters.Aggregate(command, (current, filter) => $"{current} -i!{Quote(filter)}");

                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();

                    if (archiveFile.Password != null)
                        await p.StandardInput.WriteLineAsync(archiveFile.Password);

                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, token);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, token);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            });
        }

        public static Task TryDeleteFile(ArchiveFile archiveFile, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken? token, string[] includeFilters = null)
        {
            return Task.Run(async () =>
            {
                // Unlike extraction, this does not require ItemsLoaded or PasswordLoaded.
                var command = $"d {Quote(archiveFile.FilePath)} -r -bsp1 -bse1 -bso1 -bb3 -mmt12 -sccWIN";

                if (!string.IsNullOrEmpty(archiveFile.CodePage))
                    command += $" -mcp={archiveFile.CodePage}";

                if (includeFilters != null)
                    command = includeFilters.Aggregate(command, (current, filter) => $"{current} {Quote(filter)}");

                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();

                    if (archiveFile.Password != null)
                        await p.StandardInput.WriteLineAsync(archiveFile.Password);

                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, token);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, token);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            });
        }

        public static Task TryAddFilesToArchive(ArchiveFile archiveFile, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken? token, string[] includeFilters = null)
        {
            return Task.Run(async () =>
            {
                // Here filters are the quoted source paths that the a command adds to the archive
                // at FilePath; -r recurses into their subfolders.
                var command = $"a {Quote(archiveFile.FilePath)} -r -bsp1 -bse1 -bso1 -bb3 -mmt12 -sccWIN";

                if (!string.IsNullOrEmpty(archiveFile.CodePage))
                    command += $" -mcp={archiveFile.CodePage}";

                if (includeFilters != null)
                    command = includeFilters.Aggregate(command, (current, filter) => $"{current} {Quote(filter)}");

                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();

                    if (archiveFile.Password != null)
                        await p.StandardInput.WriteLineAsync(archiveFile.Password);

                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, token);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, token);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            });
        }

        public static Task TryMoveArchiveFile(ArchiveFile archiveFile, string fileName, string levelDirectory, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken? token)
        {
            return Task.Run(async () =>
            {
                // The rn command takes pairs of old and new names, so the entry fileName is
                // renamed to levelDirectory inside the archive.
                var command = $"rn {Quote(archiveFile.FilePath)} {Quote(fileName)} {Quote(levelDirectory)} -r -bsp1 -bse1 -bso1 -bb3 -mmt12 -sccWIN";

                if (!string.IsNullOrEmpty(archiveFile.CodePage))
                    command += $" -mcp={archiveFile.CodePage}";

                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();

                    if (archiveFile.Password != null)
                        await p.StandardInput.WriteLineAsync(archiveFile.Password);

                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, token);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, token);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            });
        }

        /// <summary>
        /// The command string is passed to 7z.exe as given, unquoted and unchecked, and no password
        /// is written to stdin. The token is also passed to Task.Run, so a token that is already
        /// cancelled keeps the body from starting.
        /// </summary>
        public static Task Compress(string command, Action<ProgressInfo> updateProgressAction, Action<string> reportErrorAction, CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                using (Process p = new Process())
                {
                    p.StartInfo = CreateStartInfo(command);
                    p.Start();
                    var errorTask = GetOutputOrErrorLines(p, false, updateProgressAction, reportErrorAction, cancellationToken);
                    await GetOutputOrErrorLines(p, true, updateProgressAction, reportErrorAction, cancellationToken);
                    // The stderr reader ends before the process and its streams are disposed.
                    await errorTask;
                }
            }, cancellationToken);
        }
    }
}
