/// <summary>
/// 请求返回码
/// </summary>
public enum NetErrCode
{
    /// <summary>
    /// Zero is success, and only success is named here.
    /// </summary>
    ECD_SUCC = 0,
}
