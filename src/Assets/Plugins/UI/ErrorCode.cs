// The error code of a request that succeeded (NetProtocol.GetErrCode).
public class ErrorCode
{
    /// <summary>
    /// Three names for one value: the 0 that HeroSelectEquipCtl tests for.
    /// </summary>
    public const int SUCCESS = 0;
    public const int OK = 0;
    public const int ERR_SUCCESS = 0;
}
