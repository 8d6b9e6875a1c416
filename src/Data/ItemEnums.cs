// Item ids of the move items (ItemModel.GetMoveType), as ITEM_ID where they meet
public enum PROP_ID
{
    /// <summary>
    /// MOVE_PROP and SVR_MOVE take their numbers from ITEM_ID, so they follow that enum. The rest
    /// are the fixed ids 1554 to 1557.
    /// </summary>
    MOVE_PROP = ITEM_ID.BASE_EXACT_MOVE,
    SVR_MOVE = ITEM_ID.MOVE_CITY_ON_SVR,
    MOVE_AND_ACCELERATE = 1554,
    LORD_MOVE_FREE_1 = 1555,
    LORD_MOVE_FREE_30 = 1556,
    MOVE_PROP_STEPS = 1557,
}

// Move types of a city move request ("key3")
public enum MoveType
{
    /// <summary>
    /// These numbers are what a move request sends, so existing values must not change.
    /// </summary>
    Nomale = 0,
    ItemMove = 1,
    Special = 2,
    Lerp = 3,
    Delay30M = 4,
    Step = 5,
    SvrMoveDirect = 6,
}

// Item categories of the item table (a1), the tabs of the shop and the bag
public enum ItemListType
{
    All = 0,
    Recovery = 5,
    /// <summary>
    /// Count is 6, one past the last category listed.
    /// </summary>
    Count = 6,
}

// Indexes into the function values of the item table (a13)
public enum ItemListNum
{
    ContentValue = 0,
    LastTime = 1,
}

// Show flags of the item table (a8, ItemModel.IsType), beside ITEM_TYPE
public enum ItemShowType
{
    /// <summary>
    /// Bit flags 4 and 8; several can be set in one value and tested with &amp;.
    /// </summary>
    PvpShop = 1 << 2,
    Investigation = 1 << 3,
}

// Indexes into a chest reward row: [type, id, count, is_unlock]
public enum RewardTableIndex
{
    /// <summary>
    /// Positions 1 and 3 of a reward row.
    /// </summary>
    ID = 1,
    IS_UNLOCK = 3,
}

// Item function ranges of ITEM_FUNCTION
public enum ITEM_FUNC
{
    RESOURCE_TYPE_START = ITEM_FUNCTION.RESOURCE_ADD_GOLD,
}

// Resource ids, as RESOURCE_ID
public enum RESOURCE_TYPE
{
    /// <summary>
    /// Resource ids 0 to 3, in the same order as RESOURCE_ID.
    /// </summary>
    GOLD = 0,
    FOOD = 1,
    WOOD = 2,
    STONE = 3,
}
