/*
 * Three size units, B through MB, numbered 0 to 2.
 */
namespace ViewModule.Models;

public enum SizeUnit
{
    B,
    KB,
    MB
}
