// The error code of a request that succeeded.
public enum ERR_CODE
{
    /// <summary>
    /// Matches the err != 0 checks: any code other than zero counts as failed.
    /// </summary>
    SUC = 0,
}
