/*
 * Pairs an enum value with a display value of type TDisplay.
 */
using System;

namespace ViewModule.Models;

public class EnumDisplayItem<TEnum, TDisplay>
    where TEnum : Enum
{
    public TEnum Value { get; set; }

    public TDisplay Display { get; set; }
}
