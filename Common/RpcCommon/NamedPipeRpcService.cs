using System.IO.Pipes;
using System.Text;
using RpcCommon.Interfaces;

namespace RpcCommon;

/// <summary>
/// Writes each message as UTF-8 over one connection to the local pipe "TorlaVexZip.Rpc". With no
/// listener the returned task fails with a TimeoutException after ConnectTimeoutMs.
/// </summary>
public class NamedPipeRpcService : IRpcService
{
    private const string PipeName = "TorlaVexZip.Rpc";

    private const int ConnectTimeoutMs = 500;

    public async Task SendAsync(string message)
    {
        await using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out, PipeOptions.Asynchronous);
        await pipe.ConnectAsync(ConnectTimeoutMs);
        await pipe.WriteAsync(Encoding.UTF8.GetBytes(message));
        await pipe.FlushAsync();
    }
}
