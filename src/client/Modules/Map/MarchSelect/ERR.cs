// Error codes of the server (err_info ids of DocmData) that the march windows check.
public enum ERR
{
    /// <summary>
    /// Zero means no error; other values are err_info ids.
    /// </summary>
    NO_ERR = 0,
    LOW_SPY = 10301,
    UNDER_NEW_HAND_PROTECT = 10302,
    BROKE_PEACE_TIPS = 10303,
    BROKE_PEACE_TARGET = 10304,
    LEGION_MAX = 10305,
}
