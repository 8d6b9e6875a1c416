// Timer types of the data refresh requests (TimerManager; 4 is the map task timer of MapModel), also the request type of their MdNetParam
public enum RequestType
{
    /// <summary>
    /// Values start at 100, clear of small timer numbers such as the map task timer 4.
    /// </summary>
    base_data = 100,
    maintain = 101,
    iap_promote = 102,
    chat = 103,
    event_update = 104,
    get_meta_md5 = 105,
    md5 = 106,
    none = 107,
    meta = 108,
}

// Maintain states of MaintainInfo.m_status, as MAINTAIN_STATUS, in which DataRefreshCtl's timers hold back: under
// maintenance no request goes (as NetProtocol sends none); with a forced update only the maintain check ("update") goes
public static class Statu
{
    /// <summary>
    /// normal holds the MAINTAINING value and close holds the FORCE_UPDATE value; compare them with
    /// MaintainInfo.m_status as they are.
    /// </summary>
    public const int normal = (int)MAINTAIN_STATUS.MAINTAINING;
    public const int close = (int)MAINTAIN_STATUS.FORCE_UPDATE;
}

// Time quest types of QuestModel (TYPE_DAILY_QUEST, TYPE_ALLIANCE_QUEST, TYPE_VIP_QUEST)
public enum QuestType
{
    /// <summary>
    /// These must keep the numeric values of the QuestModel quest types they mirror.
    /// </summary>
    daily = 1,
    care_taker = 2,
    heroin = 6,
}

// Refresh types of MdNetParam.refresh_type
public enum RefreshType
{
    /// <summary>
    /// all has the value 0, the default of a RefreshType field.
    /// </summary>
    all = 0,
}
