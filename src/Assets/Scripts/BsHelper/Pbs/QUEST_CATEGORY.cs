/// <summary>
/// Lists five quest categories numbered 0 to 4, with ECONOMY as the zero default.
/// </summary>
public enum QUEST_CATEGORY
{
    ECONOMY = 0,
    RESEARCH = 1,
    ARMY = 2,
    WAR = 3,
    OTHER = 4
}
