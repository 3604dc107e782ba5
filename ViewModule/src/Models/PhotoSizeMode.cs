/*
 * Three ways to state a photo size; Common is the zero default.
 */
namespace ViewModule.Models;

public enum PhotoSizeMode
{
    Common,
    Pixel,
    Millimeter
}
