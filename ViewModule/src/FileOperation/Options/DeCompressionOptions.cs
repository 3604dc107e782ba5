/*
 * Adds to the shared options a password callback keyed by an int and a receiver for the validation
 * result.
 */
using Common.Enums;

namespace ViewModule.FileOperation.Options;

/// <summary>
/// 解压选项
/// </summary>
public class DeCompressionOptions : BaseOptions
{
    /// <summary>
    /// 验证密码
    /// </summary>
    public Func<int, ValueTask<string>> ValidatePassword { get; set; }

    public Action<PasswordValidateType> ValidateResult { get; set; }
}
