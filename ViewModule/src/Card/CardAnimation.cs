/*
 * Four card transition animations, with None as the zero value.
 */
namespace ViewModule.Card;

public enum CardAnimation
{
    None,
    HorizontalMove,
    VerticalMove,
    Fade
}
