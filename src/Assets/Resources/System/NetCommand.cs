/// <summary>
/// 请求命令
/// </summary>
public class NetCommand
{
    /// <summary>
    /// A const string, so its value is copied into each caller at compile time.
    /// </summary>
    public const string CMD_RESEARCH_UP = "research_up";    // 研究升级
}
