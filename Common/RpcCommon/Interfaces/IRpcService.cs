namespace RpcCommon.Interfaces;

/// <summary>
/// Sends a message to a companion process.
/// </summary>
public interface IRpcService
{
    Task SendAsync(string message);
}
