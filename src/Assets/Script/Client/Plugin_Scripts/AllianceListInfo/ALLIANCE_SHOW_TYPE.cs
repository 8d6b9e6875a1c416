// Which alliances AllianceModel.RequestSearch lists.
public enum ALLIANCE_SHOW_TYPE
{
    /// <summary>
    /// Numbered from 1, so the default 0 names no show type.
    /// </summary>
    SEARCH = 1,
}
