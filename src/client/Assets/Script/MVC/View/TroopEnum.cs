// Enums of the troop windows
public static class TroopEnum
{
    // results of a requirement check (DataUtil.GetRequireCheckResult: 1 resources lack, 2 items lack, 3 locked)
    public enum RequirementsStatus
    {
        /// <summary>
        /// Equals the check result 1, so the int result compares after a cast.
        /// </summary>
        RESOURCE = 1,
        /// <summary>
        /// Result 2 has no member here.
        /// </summary>
        RELY = 3,
    }

    // requirement types (Requirement.m_type), as REWARD_TYPE
    public enum RequireType
    {
        /// <summary>
        /// Uses the REWARD_TYPE value, so requirement types compare with reward types directly.
        /// </summary>
        ITEM = REWARD_TYPE.ITEM,
    }
}

// Resource ids, as RESOURCE_ID
public enum ResourceType
{
    /// <summary>
    /// MONEY is the gold resource id.
    /// </summary>
    MONEY = RESOURCE_ID.GOLD,
    FOOD = RESOURCE_ID.FOOD,
    WOOD = RESOURCE_ID.WOOD,
}
