// Sorting layers of the windows
public enum SORT_LAYER_ENM
{
    /// <summary>
    /// The enum's default, 0, names no member; only 6 does.
    /// </summary>
    ALLIANCE_HELP_BANNER = 6,
}
