namespace ViewModule.Enums;

/// <summary>
/// Original, Png and Jpg are the members of OutImageFormat, which adds display descriptions.
/// </summary>
public enum ImageFormat
{
    Original,
    Png,
    Jpg,
    Gif,
    Webp
}
