// Kinds of chest ("chest_type", CHEST_TYPE numbers).
public enum eChestType
{
    /// <summary>
    /// Takes its number from CHEST_TYPE.CRYSTAL, so the two always agree.
    /// </summary>
    FIRST_ZEROGAMBLE_CRYSTAL = CHEST_TYPE.CRYSTAL,
}
