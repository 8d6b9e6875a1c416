// Stand-in for Tencent Bugly's Unity agent (crash reporting). Nothing is sent anywhere: the agent keeps its
// settings, user id and scene data, and writes the exceptions it is given (and, in debug mode, its log lines)
// to the console. The log level type is the game's own LogSeverity enum, taken here as any enum.
using System;
using System.Collections.Generic;

public static class BuglyAgent
{
	static bool s_debug_mode;
	static string s_app_id;
	static string s_channel;
	static string s_version;
	static string s_user;
	static long s_delay;
	static int s_auto_report_level;
	static bool s_handler_on;
	static readonly Dictionary<string, string> s_scene_data = new Dictionary<string, string>();

	public static void ConfigDebugMode(bool enable)
	{
		s_debug_mode = enable;
	}

	public static void ConfigDefault(string channel, string version, string user, long delay)
	{
		s_channel = channel;
		s_version = version;
		s_user = user;
		s_delay = delay;
	}

	public static void ConfigAutoReportLogLevel(Enum level)
	{
		// The level is stored but read nowhere here; Bugly's agent reports logged errors at or
		// above it.
		s_auto_report_level = Convert.ToInt32(level);
	}

	public static void InitWithAppId(string appId)
	{
		s_app_id = appId;
	}

	public static void EnableExceptionHandler()
	{
		if (s_handler_on)
			return;
		s_handler_on = true;
		// Only AppDomain's unhandled exceptions are caught here; Bugly's agent also listens to
		// Unity's log callback to report logged exceptions.
		AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
	}

	public static void _UnregisterExceptionHandler()
	{
		if (!s_handler_on)
			return;
		s_handler_on = false;
		AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
	}

	static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		Exception ex = e.ExceptionObject as Exception;
		if (ex != null)
			ReportException(ex, "unhandled exception");
	}

	public static void SetUserId(string userId)
	{
		s_user = userId;
	}

	public static void AddSceneData(string key, string value)
	{
		s_scene_data[key] = value;
	}

	public static void PrintLog(Enum level, string format, params object[] args)
	{
		if (!s_debug_mode || format == null)
			return;
		string text = args == null || args.Length == 0 ? format : string.Format(format, args);
		Console.WriteLine("[Bugly] [" + level + "] " + text);
	}

	public static void ReportException(Exception e, string message)
	{
		if (e == null)
			return;
		ReportException(e.GetType().Name, message + ": " + e.Message, e.StackTrace);
	}

	public static void ReportException(string name, string message, string stackTrace)
	{
		Console.Error.WriteLine("[Bugly] report (user " + s_user + "): " + name + " - " + message
			+ (string.IsNullOrEmpty(stackTrace) ? string.Empty : "\n" + stackTrace));
	}
}
