/*
 * Four background color choices; None is the zero default.
 */
namespace ViewModule.Models;

public enum BackgroundColorOption
{
    None,
    Red,
    Blue,
    White
}
