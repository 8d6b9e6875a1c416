// Esc colors (UiUtil.GetEnumColor ids) of the lord window.
public enum COLOR
{
    /// <summary>
    /// VIP_ON and VIP_OFF start at 1, so no member has the default value 0.
    /// </summary>
    VIP_ON = 1,
    VIP_OFF = 2,
}
