/// <summary>
/// Two report entry kinds: PLAYER is 0 and the default, and ALLIANCE is 1.
/// </summary>
public enum REPORT_ENTRY
{
    PLAYER = 0,
    ALLIANCE = 1,
}
