// Resources of the city's resource list, by index (the resource ids)
public enum ResourceDef
{
    /// <summary>
    /// Values double as list indices, so they stay zero-based and gapless: GEM at 5 is the sixth
    /// entry.
    /// </summary>
    GOLD = 0,
    FOOD = 1,
    WOOD = 2,
    STONE = 3,
    IRON = 4,
    GEM = 5,
}

// Flags of the player's status ("status" of svr_player), as WILD_STATE
public enum PlayerStatus
{
    IS_PEACE_TIME = WILD_STATE.PEACETIME,
}
