/*
 * Keeps process-wide static registries: the request types and table names to serve from saved
 * local JSON instead of the server, and the request types already saved. LoadLocalJson answers the
 * lookup for each kind, and no method here removes entries from the two debug registries.
 */
using System.Collections.Generic;

/// <summary>
/// Note : 调试用的本地协议数据
/// 加入调试的请求类型或表，使用 Util.GetProtocolPath() 下保存的 json 文件代替服务器数据
/// </summary>
public class DebugJson
{
    private static HashSet<int> s_debug_req_types = new HashSet<int>();        // 使用本地数据的请求类型
    private static HashSet<int> s_saved_req_types = new HashSet<int>();        // 已经保存过本地数据的请求类型
    private static List<string> s_debug_tables = new List<string>();           // 使用本地数据的表

    public static bool LoadLocalJson(int request_type)
    {
        return s_debug_req_types.Contains(request_type);
    }

    public static bool LoadLocalJson(string table_name)
    {
        return s_debug_tables.Contains(table_name);
    }

    public static void AddDebugReqType(int request_type)
    {
        s_debug_req_types.Add(request_type);
    }

    public static void AddDebugTable(string table_name)
    {
        // s_debug_tables is a List, so duplicates are filtered here with a linear Contains check;
        // the HashSet adds already ignore duplicates.
        if (!s_debug_tables.Contains(table_name))
        {
            s_debug_tables.Add(table_name);
        }
    }

    public static List<string> GetDebugTableList()
    {
        // Returns a copy, so callers can't change the registry through it.
        return new List<string>(s_debug_tables);
    }

    public static bool IsSavedReqType(int request_type)
    {
        return s_saved_req_types.Contains(request_type);
    }

    public static void SetReqTypeSave(int request_type, bool saved)
    {
        if (saved)
        {
            s_saved_req_types.Add(request_type);
        }
        else
        {
            s_saved_req_types.Remove(request_type);
        }
    }
}
