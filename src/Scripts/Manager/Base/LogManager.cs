//-----------------------------------------
//            日志管理类
// 记录游戏日志(调试日志和CB日志)，调试界面按类型和关键字查看
//-----------------------------------------

using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Keeps one in-memory text log, created lazily by Instance. Each entry is wrapped so LOG_REGEX can
/// split it back into type, local Unix seconds and text. CBLog, DebugLog and LocalLog all append
/// through AddLog; they differ only in the LOG_TYPE stamped and in whether the text also goes to
/// Debuger.
/// </summary>
public class LogManager
{
	// 一条日志: [LOG:类型:unix时间]内容[/LOG]
	public static readonly Regex LOG_REGEX = new Regex(@"\[LOG:(\d+):(\d+)\]([\s\S]*?)\[/LOG\]");
	static int MAX_LOG_LENGTH = 200000;

	static LogManager s_instance = null;
	StringBuilder m_log = new StringBuilder();

	public static LogManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new LogManager();
			}
			return s_instance;
		}
	}

	public string GetAllLog()
	{
		return m_log.ToString();
	}

	void AddLog(LOG_TYPE type, string log)
	{
		if (m_log.Length > MAX_LOG_LENGTH)
		{
			// Past 200000 characters the older half is dropped; for example, 200001 characters
			// lose 100000.
			m_log.Remove(0, m_log.Length / 2);
			int begin = m_log.ToString().IndexOf("[LOG:");
			// The cut may land mid-entry, so text up to the next "[LOG:" is trimmed and every
			// remaining entry still parses. If none is found, IndexOf gives -1 and nothing more is
			// cut.
			if (begin > 0)
			{
				m_log.Remove(0, begin);
			}
		}
		// Stamped with the local clock from UnixTime, not the server-synced GameTime.
		m_log.Append("[LOG:").Append((int)type).Append(":").Append(TimerManager.UnixTime()).Append("]");
		m_log.Append(log).Append("[/LOG]\n");
	}

	/*
	 * CB日志(运营关注的流程日志)
	 * print    :同时输出到控制台
	 * error    :作为错误输出
	 * */
	public static void CBLog(string log, bool print = false, bool error = false)
	{
		Instance.AddLog(LOG_TYPE.CB, log);
		if (error)
		{
			Debuger.LogError(log);
		}
		else if (print)
		{
			Debuger.Log(log);
		}
	}

	/*
	 * 调试日志
	 * */
	public static void DebugLog(string log)
	{
		Instance.AddLog(LOG_TYPE.DEBUG, log);
		Debuger.Log(log);
	}

	/*
	 * 只记录不输出的日志
	 * */
	public static void LocalLog(string log)
	{
		Instance.AddLog(LOG_TYPE.DEBUG, log);
	}
}
