// Kinds of the time quests (QuestModel's TYPE_*_QUEST numbers).
public enum ETIMEQUESTTYPE
{
    /// <summary>
    /// Values come from QuestModel's constants, so casting to int gives QuestModel's type number.
    /// </summary>
    EN_TIME_QUEST_TYPE_DAILY = QuestModel.TYPE_DAILY_QUEST,
    EN_TIME_QUEST_TYPE_ALLIANCE = QuestModel.TYPE_ALLIANCE_QUEST,
    EN_TIME_QUEST_TYPE_VIP = QuestModel.TYPE_VIP_QUEST,
}
