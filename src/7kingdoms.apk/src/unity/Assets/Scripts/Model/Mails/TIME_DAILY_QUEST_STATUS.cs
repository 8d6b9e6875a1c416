// States of a time quest (the daily, alliance and vip quests)
public enum TIME_DAILY_QUEST_STATUS
{
    /// <summary>
    /// Zero is the enum's default value, so an unset status reads as UNKNOW.
    /// </summary>
    UNKNOW = 0,
    WAIT_START = 1,
    RUNNING = 2,
    FINISH = 3,
    FINISH_AUTO = 4,
}
