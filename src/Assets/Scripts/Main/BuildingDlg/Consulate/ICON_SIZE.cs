// Icons of ICON_TYPE.ICON_SMALL_TEXTURE by size
public static class ICON_SIZE
{
    /// <summary>
    /// The value equals the number in the name, usable directly as an int.
    /// </summary>
    public const int ICON_64 = 64;
}
