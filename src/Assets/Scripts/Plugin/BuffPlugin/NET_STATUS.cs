/// <summary>
/// 请求结果状态（call_back_status）
/// </summary>
public enum NET_STATUS
{
    /// <summary>
    /// Compared with a callback's call_back_status to detect a successful request.
    /// </summary>
    SUCCESS = 1,
}
