// The error code of a request that succeeded.
public enum eErrType
{
    /// <summary>
    /// Zero is also the enum default, so an unset code reads as NONE.
    /// </summary>
    NONE = 0,
}
