// Reward types of the lucky bag rewards (Reward.m_type), as REWARD_TYPE
public static class ObjType
{
    /// <summary>
    /// Stored as an int so it compares directly with Reward.m_type.
    /// </summary>
    public const int COMMON_GEM = (int)REWARD_TYPE.GEM;
}
