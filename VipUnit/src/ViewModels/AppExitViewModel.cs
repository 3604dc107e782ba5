namespace VipUnit.ViewModels;

/// <summary>
/// Offer shown when a non-member closes the main program. Plans, countdown and QR orders come from
/// the base.
/// </summary>
public class AppExitViewModel : VipBaseViewModel
{
    /// <inheritdoc />
    public override string WindowName => "程序退出挽留";
}
