// Stand-in for the maker's SDK sign-in commands (AccountManagerEx): there is no sign-in service, so
// signing in fails and signing out clears the user.
using Torlavex.AppBase.Account;

namespace Torlavex.AppBase;

public static class AccountManagerEx
{
    public static Task<bool> TryLoginAsync(AccountManager account) => Task.FromResult(false);

    public static Task TryLogoutAsync(AccountManager account)
    {
        account.SignOut();
        return Task.CompletedTask;
    }
}
