/// <summary>
/// Log severities, numbered in declared order from Log 0 up to LogException 6.
/// </summary>
public enum LogSeverity
{
	Log,
	LogDebug,
	LogInfo,
	LogWarning,
	LogAssert,
	LogError,
	LogException,
}
