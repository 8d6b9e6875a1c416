/// <summary>
/// 龙之试炼初始化状态（svr_trial 中的 init）
/// </summary>
public enum REQ_INIT_FINISH
{
    /// <summary>
    /// Only the unfinished value, 0, is named. Other init values have no member.
    /// </summary>
    REQ_INIT_UN_FINISHED = 0,
}
