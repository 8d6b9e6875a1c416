// Requirement types of a Requirement (m_type), as REWARD_TYPE
public static class RequirementType
{
    /// <summary>
    /// Requirement and reward types share REWARD_TYPE, so Gold here equals
    /// RewardType.FREE_RESOURCE.
    /// </summary>
    public const int Gold = (int)REWARD_TYPE.RESOURCE;
    public const int Research = (int)REWARD_TYPE.RESEARCH_LEVEL;
    public const int NormalCrystal = (int)REWARD_TYPE.EQUIP_CRYSTAL;
    public const int NormalMaterial = (int)REWARD_TYPE.EQUIP_MATERIAL;
    public const int MysteryCrystal = (int)REWARD_TYPE.EQUIP_SPECIAL_CRYSTAL;
    public const int HeroLv = (int)REWARD_TYPE.DRAGON_LEVEL;
}

// Reward types of a Reward (m_type) and of a reward row, as REWARD_TYPE
public static class RewardType
{
    public const int FREE_RESOURCE = (int)REWARD_TYPE.RESOURCE;
    public const int EQUIPMENT = (int)REWARD_TYPE.EQUIP;
    public const int DRAGON_SKILL_POINT = (int)REWARD_TYPE.SKILL_POINT;
    public const int Building = (int)REWARD_TYPE.BUILDING;
    public const int Function = (int)REWARD_TYPE.BUILDING_LV_FUNC;
    public const int chanllenger = 19; // reward show type of the dragon challenger rewards (RewardShowModel.GetRewardShowBriefByType)
}

// Indexes into a reward row of the tables: [type, id, count]
public static class RewardTupleDataIndex
{
    /// <summary>
    /// A row is read as row[TYPE], row[ID], row[COUNT].
    /// </summary>
    public const int TYPE = 0;
    public const int ID = 1;
    public const int COUNT = 2;
}

// Research ids of the forge researches, as RESEARCH_ID
public static class ResearchIndex
{
    /// <summary>
    /// Adding a slot number gives that slot's research id, e.g. slot 4 gives SELECT_INDEX + 4 =
    /// CRYSTAL_SLOT_4.
    /// </summary>
    public const int SELECT_INDEX = (int)RESEARCH_ID.FOUTH_PARTS_SLOT - 4; // + the slot number
    public const int CRYSTAL_SLOT_4 = (int)RESEARCH_ID.FOUTH_PARTS_SLOT;
    public const int CRYSTAL_SLOT_5 = (int)RESEARCH_ID.FIVTH_PARTS_SLOT;
    public const int MASTERY_OF_FORGE_1 = (int)RESEARCH_ID.FIRST_SOUL_MASTER;
}

// Levels of a forge matter
public static class MatterLv
{
    /// <summary>
    /// The range is inclusive, so MIN to MAX covers six levels.
    /// </summary>
    public const int MIN = 1;
    public const int MAX = 6;      // six qualities: the forge views show chances 1..6 (a chance list of MAX + 1)
}

// Item ids of the forge items, as ITEM_ID
public static class ItemId
{
    /// <summary>
    /// BACKPACK and cid_equip_pack_gride are one item id under two names.
    /// </summary>
    public const int BACKPACK = (int)ITEM_ID.UNLOCK_EQUIP_BAG;
    public const int cid_equip_pack_gride = (int)ITEM_ID.UNLOCK_EQUIP_BAG;
    public const int REMOVE_CRYSTAL_0003 = (int)ITEM_ID.CRYSTAL_REMOVE_LV3;
    public const int REMOVE_CRYSTAL_0004 = (int)ITEM_ID.CRYSTAL_REMOVE_LV4;
    public const int REMOVE_CRYSTAL_0005 = (int)ITEM_ID.CRYSTAL_REMOVE_LV5;
    public const int REMOVE_CRYSTAL_0006 = (int)ITEM_ID.CRYSTAL_REMOVE_LV6;
}

// Resource ids, as RESOURCE_ID
public static class ResourceId
{
    public const int GOLD = (int)RESOURCE_ID.GOLD;
}

// Indexes into the player's resource list (UserData.GetResoureList), by resource id
public static class ResourceIndex
{
    /// <summary>
    /// Same value as ResourceId.GOLD, so a resource id is used directly as the list index.
    /// </summary>
    public const int GOLD = (int)RESOURCE_ID.GOLD;
}
