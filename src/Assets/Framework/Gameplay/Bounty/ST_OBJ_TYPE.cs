// Object types of a reward (Reward.m_type), as REWARD_TYPE
public enum ST_OBJ_TYPE
{
    OT_ITEM = (int)REWARD_TYPE.ITEM,
}
