// Status of an event of the server (EventBrief.m_event_status).
public class EventStatus
{
    public const int NotStarted = 0;
    public const int STARTED = 1;
    /// <summary>
    /// CheckEventTipsStatus reports events whose status moves from CLOSED to STARTED.
    /// </summary>
    public const int CLOSED = 2;
}
