/*
 * Keeps the last seen table of module name to md5, read from OpData's md5 JSON, and compares each
 * new table with it. InitModuleMd5List takes the first snapshot. CheckAndUpdateMd5 then flags a
 * changed module set or lists the modules whose md5 differs, and makes the new table the baseline,
 * so each difference is reported once. RequestGetData builds the request that fetches one module's
 * data.
 */
using System.Collections.Generic;

/// <summary>
/// Note : 服务器模块数据的md5（op_md5表：{ 模块名 : md5 }）
/// 模块的md5变化时需要重新获取该模块的数据，模块增加或减少时需要重新加载游戏
/// </summary>
public class Md5Model
{
    private static Dictionary<string, string> m_module_md5 = new Dictionary<string, string>();
    private static bool m_is_init = false;

    public static void Init()
    {
        m_module_md5.Clear();
        m_is_init = false;
    }

    public static bool IsInitModuleMd5()
    {
        return m_is_init;
    }

    // 记录当前各模块的md5
    public static void InitModuleMd5List()
    {
        m_module_md5 = ReadModuleMd5();
        m_is_init = true;
    }

    // 比较新的md5，is_module_changed : 模块增加或减少，need_get_data_module : md5变化的模块
    public static void CheckAndUpdateMd5(ref bool is_module_changed, ref List<string> need_get_data_module)
    {
        Dictionary<string, string> new_md5 = ReadModuleMd5();
        // A module that was removed shows up only here, as a smaller count; an added one is also
        // caught below as an unknown key.
        if (new_md5.Count != m_module_md5.Count)
        {
            is_module_changed = true;
        }
        foreach (KeyValuePair<string, string> kv in new_md5)
        {
            string old_md5;
            if (!m_module_md5.TryGetValue(kv.Key, out old_md5))
            {
                is_module_changed = true;
            }
            else if (old_md5 != kv.Value && !need_get_data_module.Contains(kv.Key))
            {
                // Example: old {a:1, b:2} and new {a:1, b:3} add b to the list without marking a
                // change; a module already in the list is not added twice.
                need_get_data_module.Add(kv.Key);
            }
        }
        m_module_md5 = new_md5;
    }

    // 请求模块数据
    public static MdNetParam RequestGetData(string module_name, string param)
    {
        // A getdata request with request type 16: key0 names the module and key1 carries the extra
        // parameter.
        MdNetParam md_param = new MdNetParam(Const.s_static_url, "getdata", 16, false, false, false, false, false);
        md_param.AddParam("key0", module_name);
        md_param.AddParam("key1", param);
        return md_param;
    }

    private static Dictionary<string, string> ReadModuleMd5()
    {
        Dictionary<string, string> md5_dict = new Dictionary<string, string>();
        JSONObject json = OpData.GetMd5Json();
        // JSON that is invalid or not a table gives an empty table, which CheckAndUpdateMd5 then
        // reports as a changed module set whenever modules were known before.
        if (JSONObject.IsValid(json) && json.IsTable())
        {
            for (int i = 0; i < json.keys_count; ++i)
            {
                string key = json.keys_at(i);
                md5_dict[key] = json[key].str;
            }
        }
        return md5_dict;
    }
}
