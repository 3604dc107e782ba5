/*
 * Classifies a file path as image, text or unknown by its extension alone, comparing it
 * case-insensitively against two fixed sets; the file is never opened or checked to exist. Each
 * method first turns away null, empty or whitespace paths, then takes the extension with its
 * leading dot.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ViewModule.Help;

public static class FileTypeHelper
{
    /// <summary>
    /// The ordinal ignore-case comparer lets "PHOTO.JPG" match ".jpg".
    /// </summary>
    private static readonly HashSet<string> ImageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                                                              {
                                                                  ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".tiff", ".svg"
                                                              };

    private static readonly HashSet<string> TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                                                             {
                                                                 ".txt", ".log", ".csv", ".json", ".xml", ".ini", ".cfg", ".conf", ".md", ".html", ".htm", ".js", ".css", ".cs", ".vb", ".java", ".py", ".php", ".bat"
                                                             };

    public static bool IsImageFile(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            return false;
        // Only the last dot segment counts, so "a.tar.gz" yields ".gz", and a name without an
        // extension matches neither set.
        var ext = Path.GetExtension(filePath);
        return ImageExtensions.Contains(ext);
    }

    public static bool IsTextFile(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            return false;
        var ext = Path.GetExtension(filePath);
        return TextExtensions.Contains(ext);
    }

    public static FileType GetFileType(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            return FileType.Unknown;
        var ext = Path.GetExtension(filePath);
        // Image is tested before text; the two sets share no extension, so the order only matters
        // if an edit makes them overlap.
        if (ImageExtensions.Contains(ext)) return FileType.Image;
        if (TextExtensions.Contains(ext)) return FileType.Text;
        return FileType.Unknown;
    }
}
