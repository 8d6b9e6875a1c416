//-----------------------------------------
//            调试输出
// 可按级别关闭的Debug输出，文件里常以 Debuger 称呼
//-----------------------------------------

using UnityEngine;

/// <summary>
/// Wraps Unity's Debug.Log, LogWarning and LogError behind static switches: turning s_log_console
/// off silences all three, and each level also has its own close flag. Debuger and Debugger add
/// nothing; they give the same static flags and methods two more names.
/// </summary>
public class SimpleDebuger
{
	public static bool s_log_console = true;       // 输出到控制台
	public static bool s_log_close = false;        // 关闭普通日志
	public static bool s_logwarning_close = false; // 关闭警告
	public static bool s_logerror_close = false;   // 关闭错误

	public static void Log(object message)
	{
		if (s_log_close || !s_log_console)
		{
			return;
		}
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		if (s_logwarning_close || !s_log_console)
		{
			return;
		}
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		if (s_logerror_close || !s_log_console)
		{
			return;
		}
		Debug.LogError(message);
	}
}

/// <summary>
/// SimpleDebuger的简称
/// </summary>
public class Debuger : SimpleDebuger
{
}

/// <summary>
/// 数据层对SimpleDebuger的称呼
/// </summary>
public class Debugger : SimpleDebuger
{
}
