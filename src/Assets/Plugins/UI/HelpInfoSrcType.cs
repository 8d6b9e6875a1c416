// Help ids of the HelpInfo window ("src_type", LevelHelpInfo.GetHelpInfo: 1000 the building help)
public enum HelpInfoSrcType
{
    /// <summary>
    /// Listed out of numeric order; each member keeps its explicit value.
    /// </summary>
    NEW_MANOR = 60,
    HERO_DRAGON = 20,
    TYPE_ALLIANCE_WAR = 21,
    BUILD_FUN = 1000,
}
