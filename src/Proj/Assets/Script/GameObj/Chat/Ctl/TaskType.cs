// Task condition types of the chat tasks (a task condition's m_id), beside TASK_ACTION
public enum TaskType
{
    /// <summary>
    /// TASK_DIALOGUE_WITH_ALLIANCE is the value compared with a task condition's m_id.
    /// </summary>
    TASK_DIALOGUE_WITH_ALLIANCE = 100,
}
