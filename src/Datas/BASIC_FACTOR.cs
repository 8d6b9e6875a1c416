// Ids of the basic factors of the manor (GameData.GetBasicFactor).
public enum BASIC_FACTOR
{
    /// <summary>
    /// These numbers are the factor ids passed to the lookup, so they must match its table.
    /// </summary>
    CITADEL_TROOP = 311,
    THRONE_TROOP = 312,
}
