/*
 * Logs Facebook app events through Debuger once InitFacebook has run; before that, and for an
 * empty name, TrackFacebookEvent drops the event without a trace.
 */
using UnityEngine;

/*
 * 打点统计（Facebook 应用事件）。没有接入统计 SDK 时只记日志
 * */
public class FlurryStat
{
	static bool m_facebook_inited = false;

	public static void InitFacebook()
	{
		m_facebook_inited = true;
		Debuger.Log("[FlurryStat] init facebook");
	}

	public static void TrackFacebookEvent(string event_name)
	{
		if (!m_facebook_inited || string.IsNullOrEmpty(event_name))
			return;
		Debuger.Log("[FlurryStat] facebook event: " + event_name);
	}
}
