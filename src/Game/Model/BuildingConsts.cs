// Item ids of the building items, as ITEM_ID
public static class ItemID
{
    /// <summary>
    /// A literal id, unlike the two below, which are taken from ITEM_ID.
    /// </summary>
    public const int INSTANT_BUILD = 1558;
    public const int BASE_NAME_CHANGE_CARD = (int)ITEM_ID.CHANGE_BASE_NAME;
    public const int PLAYER_NAME_CHANGE_CARD = (int)ITEM_ID.CHANGE_PLAYER_NAME;
}

// Item functions of the building items, as ITEM_FUNCTION
public static class ItemFuncID
{
    /// <summary>
    /// An ITEM_FUNCTION value, not an item id; don't compare it with ItemID constants.
    /// </summary>
    public const int BUILD_CONCURRENT = (int)ITEM_FUNCTION.EN_BUFFER_INFO_SECOND_BUILD;
}
