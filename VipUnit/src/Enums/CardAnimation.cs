/*
 * Names the card animations: none, horizontal move, vertical move, fade.
 */
namespace VipUnit.Enums;

public enum CardAnimation
{
    None,
    HorizontalMove,
    VerticalMove,
    Fade
}
