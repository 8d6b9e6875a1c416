// Buffs of the rally (BUFF_TYPE numbers).
public enum BuffIDType
{
    /// <summary>
    /// Shares BUFF_TYPE.MARCH_DISTANCE's number, so a cast converts either way.
    /// </summary>
    RALLY_DISTANCE_ADD_RATIO_FACTOR = BUFF_TYPE.MARCH_DISTANCE,
}
