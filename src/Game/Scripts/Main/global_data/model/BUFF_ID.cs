// Buffs of the reports (BUFF_TYPE numbers).
public enum BUFF_ID
{
    /// <summary>
    /// Built from BUFF_TYPE but typed as BUFF_ID, so an explicit cast is needed between the two.
    /// </summary>
    DRAGON_MAX_LEVEL = BUFF_TYPE.DRAGON_LEVEL_LIMIT,
}
