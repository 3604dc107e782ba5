/*
 * Pairs a numeric compression level with its display description text.
 */
namespace ViewModule.Models;

public record CompressLevel
{
    public string? Description { get; set; }

    public int Level { get; set; }
}
