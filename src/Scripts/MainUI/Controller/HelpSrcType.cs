// Help ids of the HelpInfo window ("src_type") for the alliance store
public enum HelpSrcType
{
    /// <summary>
    /// Values start at 1; zero names no help entry here.
    /// </summary>
    HELP_SRC_ALLIANCE_STORE_LOYALTY = 1,
    HELP_SRC_ALLIANCE_CATALOG_TECH = 2,
}
