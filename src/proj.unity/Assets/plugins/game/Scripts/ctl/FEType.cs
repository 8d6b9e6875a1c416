// Types of the events of the event list (EventBrief.m_event_type).
public enum FEType
{
    FE_Solo = 1,
    FE_KVK = 2,
    /// <summary>
    /// Alliance is 0, so a default FEType value is the alliance type.
    /// </summary>
    FE_Alliance = 0,
}
