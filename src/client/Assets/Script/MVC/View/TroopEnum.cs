// Enums of the troop windows
public static class TroopEnum
{
    // results of a requirement check (DataUtil.GetRequireCheckResult: 1 resources lack, 2 items lack, 3 locked)
    public enum RequirementsStatus
    {
        RESOURCE = 1,
        RELY = 3,
    }

    // requirement types (Requirement.m_type), as REWARD_TYPE
    public enum RequireType
    {
        ITEM = (int)REWARD_TYPE.ITEM,
    }
}

// Resource ids, as RESOURCE_ID
public enum ResourceType
{
    MONEY = (int)RESOURCE_ID.GOLD,
    FOOD = (int)RESOURCE_ID.FOOD,
    WOOD = (int)RESOURCE_ID.WOOD,
}
