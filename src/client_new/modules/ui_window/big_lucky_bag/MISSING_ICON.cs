// Icons of ICON_TYPE.ICON_MISSING, by number
public enum MISSING_ICON
{
    /// <summary>
    /// Casting this member to int gives the icon number itself.
    /// </summary>
    MISSING_119_ITEM = 119,
}
