// Display categories of the buffs of the hero buff window.
public enum BUFF_DISPLAY_CATEGORY
{
    /// <summary>
    /// Starts at 1, so a category of 0 matches no named member.
    /// </summary>
    BASE = 1,
    GROW = 2,
    EQUIPMENT = 3,
    HEXAGRAM = 4,
    SKILL = 5,
    GUILD_TEC = 6,
}
