// Item functions of the dragon's items (ITEM_FUNCTION numbers).
public enum EFunctionType
{
    /// <summary>
    /// Each member mirrors an ITEM_FUNCTION number, so casts between the two enums keep their
    /// values.
    /// </summary>
    dragonExp = ITEM_FUNCTION.ADD_DRAGON_EXP,
    playerExp = ITEM_FUNCTION.ADD_PLAYER_EXP,
    dragonEnergy = ITEM_FUNCTION.ADD_DRAGON_ENERGY,
}
