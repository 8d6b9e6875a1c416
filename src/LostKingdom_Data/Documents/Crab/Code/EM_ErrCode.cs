// The error code of a request that succeeded.
public enum EM_ErrCode
{
    /// <summary>
    /// AllianceMissionCtl compares GetErrCode with the literal 0 rather than with this member.
    /// </summary>
    OK = 0,
}
