// Reward types (Reward.m_type) the open item window shows apart (REWARD_TYPE numbers).
public enum ENUM_AWARD_TYPE
{
    /// <summary>
    /// Has the same value as REWARD_TYPE.LORD_IMAGE, so the two compare equal.
    /// </summary>
    HEAD_IMAGE = REWARD_TYPE.LORD_IMAGE,
    /// <summary>
    /// OpenItemView routes rewards of this type through RewardUtil.SetReward.
    /// </summary>
    HERO_POINT_RANDOM = 64,
    PERSONAL_BARRAGE_SKIN = 65,
}
