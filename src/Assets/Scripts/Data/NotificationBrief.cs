/// <summary>
/// Notification states CLOSE 0 to OPEN_SOUND_TEXT 2 and a SPECIAL type of 7. NotificationBrief is a
/// class, so copies of a reference share one instance.
/// </summary>
public enum NOTIFICATION_STATUS
{
	CLOSE = 0,
	OPEN_TEXT,
	OPEN_SOUND_TEXT,
}

public enum NOTIFICATION_TYPE
{
	SPECIAL = 7,
}

// A push notification type and its setting (NotificationModel)
public class NotificationBrief
{
	public int m_type;
	public int m_status;//NOTIFICATION_STATUS
	public string m_name;
	public string m_desc;
	public string m_sound_name;
}
