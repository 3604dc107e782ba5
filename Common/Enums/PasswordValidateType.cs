namespace Common.Enums;

/// <summary>
/// Outcome of asking for an archive password: accepted, rejected, or the prompt was cancelled.
/// </summary>
public enum PasswordValidateType
{
    Ok,
    Error,
    Cancel
}
