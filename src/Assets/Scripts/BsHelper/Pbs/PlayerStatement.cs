/// <summary>
/// Holds one story statement tied to a task id, with speaker side and text.
/// </summary>
public struct PlayerStatement
{
    public int m_task_id;  //剧情任务的id
    public int m_pre_character_id;  // 0 is player, 1 right, -1 left
    public string m_statement_desc; //剧情描述
}
