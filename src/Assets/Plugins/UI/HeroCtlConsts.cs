// Label ids of the hero window (DocmData.GetLabel)
public static class LabelKey
{
    /// <summary>
    /// 16 and 17 are the OK and Cancel labels; action_wear_btn passes 17 for its right button.
    /// </summary>
    public const int OK = 16;
    public const int CANCEL = 17;
    public const int LACK_MATERIALS = 49301;
    public const int FORGE_EQUIP = 49302;
    public const int ARE_YOU_INSTANT_REVIVE = 49303;
}

// States of the player's dragon (DragonDetail.m_status), as DRAGON_STATUS: held by another player when captured
public static class HeroStatus
{
    /// <summary>
    /// Cast to int so these compare directly with DragonDetail.m_status.
    /// </summary>
    public const int MARCHING = (int)DRAGON_STATUS.MARCHING;
    /// <summary>
    /// These constants take DRAGON_STATUS values whose names differ from their own, as CAPTURED
    /// does with BEING_ESCORT.
    /// </summary>
    public const int CAPTURED = (int)DRAGON_STATUS.BEING_ESCORT;
    public const int MARCH_RETURNING = (int)DRAGON_STATUS.WAIT_KILL;
    public const int IN_MAP = (int)DRAGON_STATUS.WAIT_RELEASE;
}

// Id segments of the hero window
public static class IDSeg
{
    // special item ids
    public enum SpId
    {
        DRAGON_REVIVE_ITEM_ID = 1559,
    }
}

// Quest guide types of the QuestGuide window ("quest_guide_type")
public enum QuestGuideType
{
    FORGE_ADD_EQUIP = 147,
}
