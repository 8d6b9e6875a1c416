/// <summary>
/// Two-state rank precision: FUZZY is 0 and the default, and ACCURATE is 1.
/// </summary>
public enum RANK_ACCURATE_STATUS
{
    FUZZY = 0,
    ACCURATE = 1,
}
