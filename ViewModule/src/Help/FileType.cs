/*
 * Four file categories; Unknown is the zero default.
 */
namespace ViewModule.Help;

public enum FileType
{
    Unknown,
    Image,
    Text,
    Archive
}
