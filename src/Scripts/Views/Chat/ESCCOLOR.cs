// Esc colors (UiUtil.InsertColorForString ids).
public enum ESCCOLOR
{
    /// <summary>
    /// Only 1 is named; a default ESCCOLOR, zero, matches no member.
    /// </summary>
    GREEN = 1,
}
