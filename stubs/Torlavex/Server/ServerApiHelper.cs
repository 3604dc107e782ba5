// Stand-in for the maker's SDK server API (Torlavex.Server): there is no server, so every call answers
// "not successful".
using Torlavex.Models.App;
using Torlavex.Server.Models;

namespace Torlavex.Server;

public static class ServerApiHelper
{
    public static Task<ServerResult<LoginByIdData>> LoginByIdAsync(LoginByIdParams param, AppConfig config) =>
        Task.FromResult(new ServerResult<LoginByIdData> { Success = false });
}
