// Pages of the troop pop window (m_page_state)
public enum POP_PAGE_STATUS
{
    /// <summary>
    /// Pages are numbered from 0, in the order listed.
    /// </summary>
    SEND_PERSON_PAGE = 0,
    ASSIST_RALLY_WAR_PAGE = 1,
    OTHER_PAGE = 2,
}

// Kinds of a rally reinforce (RallyWarModel.GetRallyMainActionForReinforce)
public enum RALLY_REINFORCE_HELP_TYPE
{
    /// <summary>
    /// HELP is 1, so the enum's default value of 0 matches no member.
    /// </summary>
    HELP = 1,
}
