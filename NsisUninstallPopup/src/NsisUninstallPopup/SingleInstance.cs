/*
 * processName names both the mutex and the pipe. The primary's background loop takes one sender at
 * a time and passes that sender's newline-split arguments to onSecondaryLaunch. Dispose ends that
 * loop and frees the mutex.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NsisUninstallPopup;

/// <summary>
/// One instance per process name: the first start holds a named mutex and listens on a named pipe;
/// a later start sends its arguments through the pipe and shuts down.
/// </summary>
public sealed class SingleInstance : IDisposable
{
    public static SingleInstance Instance { get; } = new();

    private readonly CancellationTokenSource _cancellation = new();
    private Mutex _mutex;

    public async Task ListenForActiveRequestAsync(Func<Task> doSomethingToInit, string[] args,
        Action<Application, string[]> onSecondaryLaunch, string processName)
    {
        // createdNew is false when another process holds this name; the field keeps the mutex open
        // until Dispose.
        _mutex = new Mutex(false, processName, out var createdNew);
        if (!createdNew)
        {
            await NotifyFirstInstanceAsync(processName, args);
            Application.Current.Shutdown();
            return;
        }

        // Not awaited; the loop runs on the thread pool, so onSecondaryLaunch is called off the UI
        // thread.
        _ = Task.Run(() => ListenAsync(processName, onSecondaryLaunch, _cancellation.Token));
        await doSomethingToInit();
    }

    private static async Task NotifyFirstInstanceAsync(string pipeName, string[] args)
    {
        try
        {
            using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
            await client.ConnectAsync(3000);
            using var writer = new StreamWriter(client);
            // The reader sees end of stream only once the writer and client are disposed.
            await writer.WriteAsync(string.Join("\n", args ?? []));
        }
        catch (TimeoutException)
        {
            // The first instance is not listening (yet); this start still ends.
        }
    }

    private static async Task ListenAsync(string pipeName, Action<Application, string[]> onSecondaryLaunch,
        CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                // A new server per connection, since each one serves a single client.
                using var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await server.WaitForConnectionAsync(token);
                using var reader = new StreamReader(server);
                var text = await reader.ReadToEndAsync(token);
                // Empty entries are dropped, so a sender with no arguments gives an empty array.
                onSecondaryLaunch?.Invoke(Application.Current, text.Split('\n', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    public void Dispose()
    {
        // Cancelling makes WaitForConnectionAsync throw, which ends the loop.
        _cancellation.Cancel();
        _mutex?.Dispose();
    }
}
