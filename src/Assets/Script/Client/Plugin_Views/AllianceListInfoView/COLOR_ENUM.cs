// Colors by name (UiUtil.GetEnumColor).
public enum COLOR_ENUM
{
    /// <summary>
    /// The enum's only member; 0 is also its default.
    /// </summary>
    YELLOW = 0,
}
