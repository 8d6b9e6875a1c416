// Help ids of the HelpInfo window ("src_type") for the scroll store
public enum LearnWayType
{
    /// <summary>
    /// Both values go out as src_type to pick a help entry.
    /// </summary>
    TYPE_SERIES_BOX = 13,
    TYPE_SERIES_THEME = 40,
}

// Kinds of the Error window ("status": 0 a message with the caller's buttons, as ErrorCtl reads it)
public enum TipStatus
{
    /// <summary>
    /// TIP_WITH_BUTTON is 0, the default value of TipStatus.
    /// </summary>
    TIP_WITH_BUTTON = 0,
}
