/*
 * Output image formats whose Description attributes hold their display texts; the values 0–2 match
 * ImageFormat's first three members.
 */
using System.ComponentModel;

namespace ViewModule.Models;

public enum OutImageFormat
{
    [Description("原格式")]
    Original,

    [Description("PNG")]
    Png,

    [Description("JPG")]
    Jpg
}
