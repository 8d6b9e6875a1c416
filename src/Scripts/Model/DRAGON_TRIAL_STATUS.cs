// "open_flag" of the server's dragon trial: waiting for its start time, running (2, as BuildingBlockPop reads it).
public enum DRAGON_TRIAL_STATUS
{
    /// <summary>
    /// Wait is 1 and open is 2. No member has the value 0.
    /// </summary>
    DRAGON_TIRAL_WAIT = 1,
    DRAGON_TIRAL_OPEN = 2,
}
