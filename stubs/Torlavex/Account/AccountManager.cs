// Stand-in for the maker's SDK account manager (AppManager.Account): nobody is ever signed in and the
// user is not a member. Only a test's own call (SetUser) sets a signed-in or paid user.
using System.Windows;

namespace Torlavex.AppBase.Account;

public class AccountManager
{
    public UserInfo User { get; private set; } = new();

    public bool IsLogin { get; private set; }

    public event EventHandler<UserInfo> UserChanged;

    /// <summary>For tests only: signs in the given user. No start, setting or sign-in path calls it.</summary>
    public void SetUser(UserInfo user)
    {
        User = user;
        IsLogin = true;
        UserChanged?.Invoke(this, User);
    }

    /// <summary>The maker's user window signs in by QR code; with no sign-in service there is none to show.</summary>
    public void ShowUserWindow(Window owner)
    {
    }

    internal void SignOut()
    {
        User = new UserInfo();
        IsLogin = false;
        UserChanged?.Invoke(this, User);
    }
}

public class UserInfo
{
    public bool IsVip { get; set; }

    public bool IsTrialVip { get; set; }

    public SignInfo SignInfo { get; set; }
}

public class SignInfo
{
    public bool IsSign { get; set; }
}
