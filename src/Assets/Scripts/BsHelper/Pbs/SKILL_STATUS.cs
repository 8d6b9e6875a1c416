/// <summary>
/// Skill states: NORMAL is 0 and the default, then LOCK 1 and FULL 2.
/// </summary>
public enum SKILL_STATUS
{
    NORMAL = 0,
    LOCK = 1,
    FULL = 2,
}
