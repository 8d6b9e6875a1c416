// The error code of a request that succeeded.
public enum EnumErrCode
{
    /// <summary>
    /// Zero means success; any other code is an error with no name here.
    /// </summary>
    None = 0,
}
