// Status of an event of the server (EventBrief.m_event_status, EventStatus numbers).
public enum EVENT_STATUS
{
    /// <summary>
    /// Values copy EventStatus, so casting between the two keeps the number.
    /// </summary>
    EVENT_NOT_BEGAN = EventStatus.NotStarted,
    EVENT_STARTED = EventStatus.STARTED,
}
