/*
 * Holds a process-wide set of command names that NetProtocol hands to DebugCommandModel instead of
 * the server; the set ignores a name registered twice, and IsDebugCommand answers false for null.
 */
using System.Collections.Generic;

/// <summary>
/// Note : 调试用的本地命令
/// 加入调试的命令不发给服务器，由 DebugCommandModel 在本地处理（见 DebugJson）
/// </summary>
public class DebugCommand
{
    private static HashSet<string> s_debug_commands = new HashSet<string>();   // 本地处理的命令

    public static void AddDebugCommand(string command)
    {
        s_debug_commands.Add(command);
    }

    public static bool IsDebugCommand(string command)
    {
        return command != null && s_debug_commands.Contains(command);
    }
}
