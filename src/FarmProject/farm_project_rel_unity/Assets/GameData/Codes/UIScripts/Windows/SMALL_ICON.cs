// Icons of ICON_TYPE.ICON_SMALL_TEXTURE for the alliance gifts
public enum SMALL_ICON
{
    /// <summary>
    /// Only small-texture icon 5 is named here.
    /// </summary>
    EXPIRED_STATUS = 5,
}
