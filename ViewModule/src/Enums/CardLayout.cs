/*
 * Two card layouts; Stack, the zero value, is CardInfo's default.
 */
namespace ViewModule.Enums;

public enum CardLayout
{
    Stack,
    Cover
}
