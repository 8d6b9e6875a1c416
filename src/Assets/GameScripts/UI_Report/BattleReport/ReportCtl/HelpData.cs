// Help of the report windows
public static class HelpData
{
    // help ids of the HelpInfo window ("src_type")
    public enum SRC_TYPE
    {
        /// <summary>
        /// The id is explicit, so adding members leaves it unchanged.
        /// </summary>
        ALLIANCE_WAR_RESULT = 11,
    }
}
