// Buff pages of the player's buff info (the page index)
public enum PlayerProperty
{
    /// <summary>
    /// Holds three enums: buff page indices 0 to 8, kingdom title ids, and sub types of item effect
    /// actions.
    /// </summary>
    MAIN = 0,
    HUNTING = 1,
    RESOURCE = 2,
    MULTIUSE = 3,
    BATTLE = 4,
    FORTRESS_DEFENSE = 5,
    QUEUE = 6,
    COLLECT = 7,
    PRODUCTION = 8,
}

// Title ids of the kingdom titles, as TITLE_ID
public enum TitleId
{
    /// <summary>
    /// KING copies TITLE_ID.KING, while KING_RETURN is a fixed 101.
    /// </summary>
    KING = TITLE_ID.KING,
    KING_RETURN = 101,
}

// Action types of the item effect actions (ActionCategory.ITEM_EFFECT)
public enum ItemEffect
{
    BUFF_ACTIVE = 1,
}
