/// <summary>
/// Report title kinds take implicit values 0 to 3 in declaration order, so reordering the members
/// changes their numbers.
/// </summary>
public enum REPORT_TITLE_TYPE
{
    REASSIGN,
    BATTLE,
    RELIC,
    INVALID,
}
