/// <summary>
/// 客户端发往服务器的消息
/// </summary>
public class C2S
{
    /// <summary>
    /// Goal only groups message classes; BountyDetail aliases Goal.Updt as C2SGoalUpdt.
    /// </summary>
    public class Goal
    {
        // 悬赏任务目标更新
        public class Updt
        {
        }
    }
}
