/// <summary>
/// Dragon display levels for scouting: HIDE at 0 is the default, then OPTION 1 and NUMBER 2.
/// </summary>
public enum SCOUT_DRAGON_SHOW_TYPE
{
    HIDE = 0,
    OPTION = 1,
    NUMBER = 2
}
