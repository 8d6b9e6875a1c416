// Reward types (REWARD_TYPE numbers) of the speed-up items: seconds taken off.
public enum EnumRewardType
{
    /// <summary>
    /// Follows REWARD_TYPE.SPEEDUP_TIME, so casting from a REWARD_TYPE number gives this member.
    /// </summary>
    RT_SECOND_COUNT = REWARD_TYPE.SPEEDUP_TIME,
}
