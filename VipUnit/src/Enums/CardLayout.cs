/*
 * Names how cards are arranged: stacked, or covering each other.
 */
namespace VipUnit.Enums
{
    public enum CardLayout
    {
        Stack,
        Cover
    }
}
