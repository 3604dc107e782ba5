namespace ViewModule.Enums;

/// <summary>
/// These are the same members as OutImageFormat, which adds display descriptions.
/// </summary>
public enum ImageFormat
{
    Original,
    Png,
    Jpg
}
