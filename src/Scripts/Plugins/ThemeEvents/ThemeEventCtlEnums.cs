// Help ids of the HelpInfo window ("src_type", LevelHelpInfo.GetHelpInfo: 62 the theme event help)
public enum HELP_SRC_TYPE
{
    EVENT_STAIR = 62,
}

// Kinds of the Error window ("status": 0 a plain message)
public enum MESSAGE_TIP
{
    /// <summary>
    /// LOG is zero, so a default MESSAGE_TIP value is LOG.
    /// </summary>
    LOG = 0,
}
