// Help ids of the HelpInfo window ("src_type", LevelHelpInfo.GetHelpInfo: 1000 the building help)
public enum HelpInfoSrcType
{
    NEW_MANOR = 3,
    HERO_DRAGON = 4,
    TYPE_ALLIANCE_WAR = 5,
    BUILD_FUN = 1000,
}
