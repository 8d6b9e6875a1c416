//-----------------------------------------
//            时间管理类
// 游戏时间(与服务器同步的unix秒)和定时回调
//-----------------------------------------

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时信息：到m_run_time(游戏时间)时回调m_call_back(m_param)
/// </summary>
public class TimerInfo
{
	/// <summary>
	/// Game-time Unix seconds; Update fires the timer on the first frame where this is at or before
	/// GameTime().
	/// </summary>
	public long m_run_time;
	/// <summary>
	/// -1 means untyped; any other value makes AddTimer replace every earlier timer of that type.
	/// </summary>
	public int m_type;
	public Callback<Hashtable> m_call_back;
	public Hashtable m_param;
	/// <summary>
	/// Optional gate checked once the timer is due; returning false keeps the timer and checks
	/// again next frame.
	/// </summary>
	public Callback2<bool, TimerInfo> m_check_can_request;

	public TimerInfo(long run_time, Callback<Hashtable> call_back = null, int type = -1, Hashtable param = null)
	{
		m_run_time = run_time;
		m_call_back = call_back;
		m_type = type;
		m_param = param;
		// A null param becomes an empty Hashtable, so AddParam and the callback never receive
		// null.
		if (m_param == null)
		{
			m_param = new Hashtable();
		}
	}

	public void AddParam(object key, object val)
	{
		if (m_param.Contains(key))
		{
			m_param.Remove(key);
		}
		m_param.Add(key, val);
	}
}

public class TimerManager : Manager
{
	public enum TimerType
	{
		MAP_TASK_TIMER = 4,
	}

	static readonly DateTime UNIX_BEGIN = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	// 游戏时间与本机时间的差(秒)
	static long s_time_offset = 0;
	static List<TimerInfo> s_timer_list = new List<TimerInfo>();

	public static bool HasInitGameTime = false;

	public static void Init()
	{
		s_timer_list.Clear();
		// Adds the component that drives Update to the shared host only once, so calling Init
		// again does not fire timers twice.
		if (GetManagerObj().GetComponent<TimerManager>() == null)
		{
			GetManagerObj().AddComponent<TimerManager>();
		}
	}

	public static void UnInit()
	{
		// Only the timer list is cleared; s_time_offset is kept, so GameTime stays synced across a
		// reload.
		s_timer_list.Clear();
	}

	/*
	 * 本机unix时间(秒)
	 * */
	public static long UnixTime()
	{
		return (long)(DateTime.UtcNow - UNIX_BEGIN).TotalSeconds;
	}

	/*
	 * 游戏时间(秒)，服务器时间同步后与服务器一致
	 * */
	public static long GameTime()
	{
		return UnixTime() + s_time_offset;
	}

	public static void SetGameTime(long game_time)
	{
		// A non-positive server time resets the offset to zero, so GameTime falls back to the
		// local clock.
		if (game_time <= 0)
		{
			s_time_offset = 0;
			return;
		}
		// For example, server time 1000100 with local time 1000000 gives an offset of 100.
		s_time_offset = game_time - UnixTime();
	}

	/*
	 * 添加定时，同类型(m_type != -1)的定时只保留一个
	 * */
	public static void AddTimer(TimerInfo timer)
	{
		if (timer == null)
		{
			return;
		}
		if (timer.m_type != -1)
		{
			RemoveTimer(timer.m_type);
		}
		else
		{
			// Untyped timers are first removed by reference, so adding the same object twice keeps
			// a single entry.
			s_timer_list.Remove(timer);
		}
		s_timer_list.Add(timer);
	}

	public static TimerInfo GetTimer(int type)
	{
		for (int i = 0; i < s_timer_list.Count; i++)
		{
			if (s_timer_list[i].m_type == type)
			{
				return s_timer_list[i];
			}
		}
		return null;
	}

	public static void RemoveTimer(int type)
	{
		// Iterates backwards so RemoveAt does not skip the following entry.
		for (int i = s_timer_list.Count - 1; i >= 0; i--)
		{
			if (s_timer_list[i].m_type == type)
			{
				s_timer_list.RemoveAt(i);
			}
		}
	}

	void Update()
	{
		if (s_timer_list.Count == 0)
		{
			return;
		}
		// Read once, so every timer in this pass is compared with the same moment.
		long now = GameTime();
		List<TimerInfo> run_list = null;
		// Backward iteration keeps RemoveAt safe; run_list then holds due timers in reverse, and
		// running it backwards restores the original order, e.g. A, B, C.
		for (int i = s_timer_list.Count - 1; i >= 0; i--)
		{
			TimerInfo timer = s_timer_list[i];
			if (timer.m_run_time > now)
			{
				continue;
			}
			// 不能请求时留到下次再检查
			if (timer.m_check_can_request != null && !timer.m_check_can_request(timer))
			{
				continue;
			}
			// Removed before its callback runs, so a repeating timer must add itself again, and a
			// callback may add a timer of the same type.
			s_timer_list.RemoveAt(i);
			if (run_list == null)
			{
				run_list = new List<TimerInfo>();
			}
			run_list.Add(timer);
		}
		if (run_list == null)
		{
			return;
		}
		for (int i = run_list.Count - 1; i >= 0; i--)
		{
			if (run_list[i].m_call_back != null)
			{
				run_list[i].m_call_back(run_list[i].m_param);
			}
		}
	}
}
