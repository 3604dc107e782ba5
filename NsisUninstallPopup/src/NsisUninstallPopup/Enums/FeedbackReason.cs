namespace NsisUninstallPopup.Enums;

/// <summary>
/// Values are explicit, so reordering members keeps them. Unknown (0) is the default of an unset
/// field.
/// </summary>
public enum FeedbackReason
{
    /// <summary>
    /// 无
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 重装最新版
    /// </summary>
    ReinstallLatest = 1,

    /// <summary>
    /// 界面不喜欢
    /// </summary>
    UiDislike = 2,

    /// <summary>
    /// 使用体验不好
    /// </summary>
    BadExperience = 3,

    /// <summary>
    /// 价格贵
    /// </summary>
    Price = 4,

    /// <summary>
    /// 其他原因
    /// </summary>
    Other = 5
}
