/*
 * Writes each tracked event to the log with a Kochava tag, and does nothing else.
 */
using UnityEngine;

/*
 * Kochava 归因打点。没有接入 Kochava SDK（广告归因服务的替身）：只记日志
 * */
public class KochavaUtil
{
	public static void TrackAction(MATEvent mat_event)
	{
		Debuger.Log("[Kochava] action: " + mat_event);
	}
}
