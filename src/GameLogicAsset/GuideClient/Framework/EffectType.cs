// Buffs of the march (BUFF_TYPE numbers): the troops' load.
public enum EffectType
{
    /// <summary>
    /// ET_BAG holds the BUFF_TYPE.TROOP_LOAD number under another enum type, so comparing the two
    /// needs a cast.
    /// </summary>
    ET_BAG = BUFF_TYPE.TROOP_LOAD,
}
