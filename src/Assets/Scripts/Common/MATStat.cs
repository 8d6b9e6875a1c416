/*
 * Logs MobileAppTracking events and remembers in PlayerPrefs the last UTC day on which the daily
 * first open was tracked.
 */
using System;
using UnityEngine;

/*
 * 打点统计（MobileAppTracking 事件）。没有接入统计 SDK 时只记日志
 * */
public class MATStat
{
	const string DAILY_FIRST_OPEN_KEY = "mat_daily_first_open";

	public static void TrackAction(MATEvent mat_event)
	{
		Debuger.Log("[MATStat] action: " + mat_event);
	}

	// 每天第一次打开游戏时记一次
	public static void TrackDailyFirstOpen()
	{
		// The day is taken in UTC as yyyyMMdd, so the event fires at most once per UTC day; the
		// new day is saved before tracking, so a later crash does not repeat it.
		string today = DateTime.UtcNow.ToString("yyyyMMdd");
		if (PlayerPrefs.GetString(DAILY_FIRST_OPEN_KEY, string.Empty) == today)
			return;
		PlayerPrefs.SetString(DAILY_FIRST_OPEN_KEY, today);
		PlayerPrefs.Save();
		TrackAction(MATEvent.DAILY_FIRST_OPEN);
	}
}
