/*
 * Stores load start and end timestamps in static fields and reports the load duration in whole
 * milliseconds.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class StatModel
{
	private static float m_begin_time;
	private static float m_end_time;
	private static bool m_is_valid_load;
	
	public static void SetLoadBeginTime(float time)
	{
		StatModel.m_begin_time = time;
	}
	
	public static void SetLoadEndTime(float time)
	{
		StatModel.m_end_time = time;
	}
	
	/// <summary>
	/// If the end is earlier than the begin, the current realtimeSinceStartup is used instead. An
	/// invalid load returns the negated span, so begin 2.0 and end 3.5 give -1500.
	/// </summary>
	public static int GetLoadTotalTime()
	{
		int result = 0;
		if (StatModel.m_is_valid_load)
		{
			if (StatModel.m_end_time >= StatModel.m_begin_time)
			{
				result = (int)(1000f * (StatModel.m_end_time - StatModel.m_begin_time));
			}
			else
			{
				result = (int)(1000f * (Time.realtimeSinceStartup - StatModel.m_begin_time));
			}
		}
		else
		{
			result = (int)(-1000f * (StatModel.m_end_time - StatModel.m_begin_time));
		}
		return result;
	}
	
	public static void SetValidLoad(bool valid)
	{
		StatModel.m_is_valid_load = valid;
	}
}
