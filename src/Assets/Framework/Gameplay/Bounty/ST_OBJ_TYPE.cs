// Object types of a reward (Reward.m_type), as REWARD_TYPE
public enum ST_OBJ_TYPE
{
    /// <summary>
    /// The value is taken from REWARD_TYPE.ITEM, so casts between the two enums agree.
    /// </summary>
    OT_ITEM = REWARD_TYPE.ITEM,
}
