// Buttons of the main screen's HUD ("btn_type", read by MainMetro as menuItem.MENU_TYPE)
public enum HUD_BTN_TYPE
{
    MORE = 4,
}

// Items of the more window (their ids)
public enum MORE_TYPE
{
    /// <summary>
    /// Item ids start at 0 with PETITION; REPORT follows at 1.
    /// </summary>
    PETITION = 0,
    REPORT = 1,
}

// Sources of a guide jump ("src_type")
public enum GUIDE_JUMP_TYPPE
{
    HUD_MORE = 1,
}

// Kinds of the petition window ("status")
public enum PETITION_TYPE
{
    /// <summary>
    /// NORMAL is 0, the default of PETITION_TYPE, so an unset status reads as NORMAL.
    /// </summary>
    NORMAL = 0,
}
