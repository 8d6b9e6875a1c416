// Ids of the basic factors of the rally (GameData.GetBasicFactor).
public enum BasicFactorIDType
{
    /// <summary>
    /// The only named factor; its value, 331, is the factor id itself.
    /// </summary>
    ALLIANCE_SLOT_RALLY_LIMIT_DISTANCE = 331,
}
