// Help ids of the HelpInfo window ("src_type")
public enum HELP_INFO_TYPE
{
    /// <summary>
    /// The same kind of id as HelpInfoSrcType; both go under DataKey.SRC_TYPE.
    /// </summary>
    PROMOTE = 24,
    INFO_VIP = 7,
    HITYPE_FORGE_BAG = 38,
}
