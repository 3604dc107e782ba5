// Stand-in for the maker's SDK server API models (Torlavex.Server.Models): the sign-in-by-id request and
// the server's answer.
namespace Torlavex.Server.Models;

public class LoginByIdParams
{
    public string OpenId { get; set; }

    public string LoginPlatform { get; set; }
}

public class ServerResult<T>
{
    public bool Success { get; set; }

    public T Data { get; set; }
}

public class LoginByIdData
{
    public bool IsVip { get; set; }
}
