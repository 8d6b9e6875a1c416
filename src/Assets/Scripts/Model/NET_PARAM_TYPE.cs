/// <summary>
/// 请求队列类型（NetParam.m_request_type）
/// </summary>
public enum NET_PARAM_TYPE
{
    /// <summary>
    /// Zero, so a request type left at its default value counts as GAME.
    /// </summary>
    GAME = 0,   // 游戏逻辑请求
}
