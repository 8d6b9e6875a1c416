/*
 * Records attribution events only as tagged log lines through Debuger; nothing is sent anywhere.
 */
using UnityEngine;

/*
 * AppsFlyer 归因打点。没有接入 AppsFlyer SDK（广告归因服务的替身）：只记日志
 * */
public class AppsFlyer
{
	public static void AppLaunch()
	{
		Debuger.Log("[AppsFlyer] app launch");
	}

	public static void TrackAction(MATEvent mat_event)
	{
		Debuger.Log("[AppsFlyer] action: " + mat_event);
	}
}
