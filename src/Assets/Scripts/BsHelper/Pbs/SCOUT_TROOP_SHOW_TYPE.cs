/// <summary>
/// Troop display levels for scouting, from HIDE at 0 through ROUGH and MAGNITUDE to NUMBER at 3.
/// </summary>
public enum SCOUT_TROOP_SHOW_TYPE
{
    HIDE = 0,
    ROUGH = 1,    // 粗略
    MAGNITUDE = 2,  // 数量级
    NUMBER = 3
}
