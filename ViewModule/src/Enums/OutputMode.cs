/*
 * Two output modes; Original is the zero default.
 */
namespace ViewModule.Enums;

public enum OutputMode
{
    Original,
    Custom
}
