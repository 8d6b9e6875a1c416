/*
 * Turns the server's broadcast table into queued broadcast records and hands them out one at a
 * time. UpdateBroadcast reads the "broadcast_list" of the "svr_broadcast_new" table, empties every
 * queue through Init, and parses each entry with ParseBroadcast. ParseBroadcast fills the label
 * parameters through GetLabelParams and the click target through GetActionByType, which uses the
 * "game_broadcast" table. Parsed records wait in one first-in-first-out list per
 * BroadcastCategory, and the Get methods either remove or only read the head, returning
 * BroadcastBrief.NULL when nothing qualifies. Init must run before any other queue method, because
 * those methods index the shared static array without creating it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// One parsed broadcast. Because it is a struct, a record copied out of a queue is separate from
/// the queued one, but m_action_params is a Hashtable reference, so copies share that table.
/// ParseBroadcast and NULL use m_valid false to mark a record that holds no usable data.
/// </summary>
public struct BroadcastBrief
{
    public int m_category;//广播类别
    public int m_sub_category;//广播子类别
    public int m_type;//广播分类
    public string m_label_params;//广播的label参数，严格按#分割
    public string m_action;//广播点击的跳转 面板
    public Hashtable m_action_params;//广播点击的跳转 参数
    public long m_tick_time;//消息发出时间
    public bool m_valid;//是否有效

    //无效的广播
    public static readonly BroadcastBrief NULL = new BroadcastBrief() { m_valid = false, m_type = -1 };

    /// <summary>
    /// Looks up the News name for m_type, or the "BroadcastLabel" plus id fallback, and passes it
    /// with the '#'-separated m_label_params to DocmData.GetEscLabel.
    /// </summary>
    public string GetTitle()
    {
        string title = BroadcastModel.GetBroadcastTitle(m_type);
        return DocmData.GetEscLabel(title, m_label_params);
    }

    /// <summary>
    /// Gives the News content for m_type with each STRINGn placeholder replaced by the n-th
    /// '#'-separated parameter, as GetBroadcastLabel(int, string) does.
    /// </summary>
    public override string ToString()
    {
        return BroadcastModel.GetBroadcastLabel(m_type, m_label_params);
    }
}
public class BroadcastModel
{
    /// <summary>
    /// Both flags are written only by Init, which sets open to false and receive to true; this
    /// class never reads them.
    /// </summary>
    public static bool broatcast_open = false;
    public static bool broatcast_receive = false;

    /// <summary>
    /// Fallback value that GetUpdateInterval returns when the configured frequency is 0.
    /// </summary>
    static readonly int UPDATE_INTERVAL = 5;
    /// <summary>
    /// One list per BroadcastCategory, indexed by the category's int value; the array is null until
    /// Init first runs.
    /// </summary>
    static List<BroadcastBrief>[] m_broadcast_list_arr = null;
    static int m_update_interval = UPDATE_INTERVAL;



    /// <summary>
    /// Creates the array on the first call, then makes sure every category list exists and is
    /// empty. Any later call therefore discards all queued broadcasts, which is why UpdateBroadcast
    /// calls it before refilling.
    /// </summary>
    public static void Init()
    {
        if (null == m_broadcast_list_arr)
        {
            m_broadcast_list_arr = new List<BroadcastBrief>[(int)BroadcastCategory.COUNT];

        }

        for (int category = 0, category_count = (int)BroadcastCategory.COUNT;
            category < category_count; ++category)
        {
            if (null == m_broadcast_list_arr[category])
            {
                m_broadcast_list_arr[category] = new List<BroadcastBrief>();
            }
            else
            {
                m_broadcast_list_arr[category].Clear();

            }
        }
        broatcast_open = false;
        broatcast_receive = true;
    }

    /// <summary>
    /// Empties every list but keeps the array. It needs Init to have run, or the indexing throws
    /// NullReferenceException.
    /// </summary>
    public static void UnInit()
    {
        for (int category = 0, category_count = (int)BroadcastCategory.COUNT;
            category < category_count; ++category)
        {
            m_broadcast_list_arr[category].Clear();
        }
    }

    public static List<BroadcastBrief> GetJuniorBroadcastList()
    {
        return m_broadcast_list_arr[(int)BroadcastCategory.JUNIOR];
    }

    public static void ClearJuniorBroadcastList()
    {
        m_broadcast_list_arr[(int)BroadcastCategory.JUNIOR].Clear();
    }

    public static void ClearMediumBroadcastList()
    {
        m_broadcast_list_arr[(int)BroadcastCategory.MEDIUM].Clear();
    }

    /// <summary>
    /// Returns NULL without touching the queue when the BROCASTDISPLAYLV factor exceeds
    /// BuildingModel.GetMaxLevel(3). For example, a factor of 10 against a max level of 8 gives
    /// NULL and the medium queue keeps its entries. Otherwise it removes and returns the head.
    /// </summary>
    public static BroadcastBrief GetOneMediumBroadcast()
    {
        if (GameData.GetBasicFactor(GlobalConfig.BasicFactorKey.BROCASTDISPLAYLV) > BuildingModel.GetMaxLevel(3))
        {
            return BroadcastBrief.NULL;
        }
        return GetOneBroadcast((int)BroadcastCategory.MEDIUM);
    }

    /// <summary>
    /// Uses the same level gate as GetOneMediumBroadcast but only reads the head, so repeated calls
    /// return the same record until something removes it.
    /// </summary>
    public static BroadcastBrief GetOneMediumBroadcastNoDelete()
    {
        if (GameData.GetBasicFactor(GlobalConfig.BasicFactorKey.BROCASTDISPLAYLV) > BuildingModel.GetMaxLevel(3))
        {
            return BroadcastBrief.NULL;
        }
        return GetOneBroadcastNoDelete((int)BroadcastCategory.MEDIUM);
    }

    public static BroadcastBrief GetOneSeniorBroadcast()
    {
        return GetOneBroadcast((int)BroadcastCategory.SENIOR);
    }

    /// <summary>
    /// Here type is a BroadcastCategory index. The method removes and returns entry 0, so records
    /// leave in arrival order; an empty list gives NULL.
    /// </summary>
    public static BroadcastBrief GetOneBroadcast(int type)
    {
        if (m_broadcast_list_arr[type].Count > 0)
        {
            BroadcastBrief broadcast = m_broadcast_list_arr[type][0];
            m_broadcast_list_arr[type].RemoveAt(0);
            return broadcast;
        }
        return BroadcastBrief.NULL;
    }

    public static BroadcastBrief GetOneBroadcastNoDelete(int type)
    {
        if (m_broadcast_list_arr[type].Count > 0)
        {
            BroadcastBrief broadcast = m_broadcast_list_arr[type][0];
            return broadcast;
        }
        return BroadcastBrief.NULL;
    }

    public static int GetBroadcastNum(int type)
    {
        return m_broadcast_list_arr[type].Count;
    }

    /// <summary>
    /// A non-empty server list replaces everything queued, because Init clears all categories
    /// first. An empty or missing list leaves the current queues untouched. ParseBroadcast always
    /// assigns SENIOR, so every accepted entry lands in the senior queue, and entries that fail
    /// parsing are dropped.
    /// </summary>
    public static void UpdateBroadcast()
    {
        DataTable table = DataManager.GetTable("svr_broadcast_new");
        if (null != table)
        {
            JSONObject data = table.m_data;
            if (data.HasField("broadcast_list"))
            {
                JSONObject broadcast_list_json = data["broadcast_list"];
                if (broadcast_list_json.list_count > 0)
                {
                    Init();
                }
                if (broadcast_list_json.list_count > 0)
                {
                    for (int i = 0; i < broadcast_list_json.list_count; ++i)
                    {
                        BroadcastBrief broadcast_brief = ParseBroadcast(broadcast_list_json[i]);
                        if (broadcast_brief.m_valid)
                        {
                            m_broadcast_list_arr[broadcast_brief.m_category].Add(broadcast_brief);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like Init's loop but leaves the open and receive flags alone. The array must already
    /// exist.
    /// </summary>
    public static void ClearAllBroadcast()
    {
        for (int category = 0, category_count = (int)BroadcastCategory.COUNT;
            category < category_count; ++category)
        {
            if (null == m_broadcast_list_arr[category])
            {
                m_broadcast_list_arr[category] = new List<BroadcastBrief>();
            }
            else
            {
                m_broadcast_list_arr[category].Clear();
            }
        }
    }

    /// <summary>
    /// A BROCASTFREQUENCY of 0 falls back to UPDATE_INTERVAL (5). Any other value, including a
    /// negative one, is returned unchanged.
    /// </summary>
    public static int GetUpdateInterval()
    {
        int interval = GameData.GetBasicFactor(GlobalConfig.BasicFactorKey.BROCASTFREQUENCY);
        if (0 == interval)
        {
            return m_update_interval;
        }
        return interval;
    }

    /// <summary>
    /// When no News row exists for the id, the method returns the text "BroadcastLabel" plus the
    /// id; for example, id 7 gives "BroadcastLabel7".
    /// </summary>
    public static string GetBroadcastTitle(int id)
    {
        string return_desc = "BroadcastLabel" + id;
        DocmBaseData.News data = new DocmBaseData.News();
        if (DocmData.TryNewsById(id, ref data))
        {
            return_desc = data.name;
        }
        return return_desc;
    }   

    /// <summary>
    /// Uses the same fallback as GetBroadcastTitle but returns the News content instead of its
    /// name.
    /// </summary>
    public static string GetBroadcastLabel(int id)
    {
        string return_desc = "BroadcastLabel" + id;
        DocmBaseData.News data = new DocmBaseData.News();
        if (DocmData.TryNewsById(id, ref data))
        {
            return_desc = data.content;
        }
        return return_desc;
    }

    /// <summary>
    /// Replaces STRING0, STRING1 and so on, in ascending order, with the '#'-separated params. For
    /// example, content "STRING0 beat STRING1" with "Ann#Bo" becomes "Ann beat Bo". A null param
    /// leaves the content unchanged, and params that have no placeholder are ignored.
    /// </summary>
    public static string GetBroadcastLabel(int id, string param)
    {
        string return_desc = GetBroadcastLabel(id);
        string[] param_array = null == param ? new string[0] : param.Split('#');
        for (int i = 0, i_count = param_array.Length; i < i_count; ++i)
        {
            return_desc = return_desc.Replace("STRING" + i, param_array[i]);
        }
        return return_desc;
    }

    /// <summary>
    /// Reads a positional JSON array: [0] sub-category, [1] send time, [2] broadcast type, [3]
    /// label params as a '#'-joined string or an array, and [4] click-action values. Invalid JSON
    /// gives a record with m_valid false. If [3] is neither a string nor an array, m_label_params
    /// stays null.
    /// </summary>
    static BroadcastBrief ParseBroadcast(JSONObject json)
    {
        BroadcastBrief broadcast = new BroadcastBrief();
        broadcast.m_valid = false;
        if (JSONObject.IsValid(json))
        {
            broadcast.m_valid = true;
            broadcast.m_tick_time = json[1].l;
            broadcast.m_sub_category = (int)json[0].l;
            broadcast.m_type = (int)json[2].l;
            broadcast.m_category = (int)BroadcastCategory.SENIOR;
            if (json[3].type == JSONObject.Type.STRING)
            {
                // Rebuilding the string as a JSON array lets both input forms go through the same
                // GetLabelParams rules.
                JSONObject param_array = new JSONObject(JSONObject.Type.ARRAY);
                string[] param_strs = json[3].str.Split('#');
                for (int i = 0, i_count = param_strs.Length; i < i_count; ++i)
                {
                    param_array.Add(JSONObject.StringJson(param_strs[i]));
                }
                broadcast.m_label_params = GetLabelParams(broadcast.m_type, param_array);
            }
            else if (json[3].type == JSONObject.Type.ARRAY)
            {
                broadcast.m_label_params = GetLabelParams(broadcast.m_type, json[3]);
            }
            // Runs last because GetActionByType reads brief.m_type, which must already be set.
            GetActionByType(ref broadcast, json[4]);
        }
        return broadcast;
    }

    /// <summary>
    /// Builds the '#'-joined string that GetBroadcastLabel later splits back into STRINGn values.
    /// Types with a fixed shape return an empty string when the parameter count differs from what
    /// their case expects.
    /// </summary>
    static string GetLabelParams(int type, JSONObject param_json)
    {
        StringBuilder param_str = new StringBuilder();
        switch (type)
        {
            // 1 攻击型BOSS被攻击 NAME#位置
            case (int)BroadcastType.BOSS_BE_ATTACKED:
                // This type always gets an empty string, whatever params arrive.
                break;
            // 2 澡堂通知 NAME
            case (int)BroadcastType.BATH_NOTICE:
                if (param_json.list_count == 1)
                {
                    param_str.Append(param_json[0].str);
                }
                break;
            // 3 飞艇知道 NAME
            case (int)BroadcastType.ARCHIVE_NOTICE:
                if (param_json.list_count == 1)
                {
                    param_str.Append(param_json[0].str);
                }
                break;
            // 4 暴力蛋糕使用通知 NAME#itemid
            case (int)BroadcastType.PD_NOTICE:
                {
                    // Needs exactly two params, and the second must be integer text or int.Parse
                    // throws. That integer is resolved to a TitleDesc name: ["Ann","12"] gives
                    // "Ann#" plus the name of title desc 12, or just "Ann#" when that id has no
                    // row.
                    if (param_json.list_count == 2)
                    {
                        int effect_id = int.Parse(param_json[1].str);
                        
                        DocmBaseData.TitleDesc data = new DocmBaseData.TitleDesc();
                        string name = string.Empty;
                        if (DocmData.TryGetTitleDescById(effect_id, ref data))
                        {
                            name = data.name;
                        }
                        string name1 = name;
                        param_str.Append(param_json[0].str + "#" + name1);
                    }
                }
                break;
            // 默认规则 以井号(#)分割的参数
            default:

                // Joins all params with '#'; for example, ["a","b","c"] gives "a#b#c", and no
                // params gives an empty string.
                int i = 0;

                int i_count = param_json.list_count;
                if (i_count > 0)
                {
                    param_str.Append(param_json[0].str);
                }
                for (i = 1; i < i_count; ++i)
                {
                    param_str.Append("#");
                    param_str.Append(param_json[i].str);
                }

                break;
        }

        return param_str.ToString();
    }

    /// <summary>
    /// Fills brief.m_action and m_action_params from the "game_broadcast" row whose key is the
    /// type's decimal text. A missing table, row or action_name returns early and leaves both
    /// fields unset, which is null on a fresh record. Once action_name is found, m_action_params is
    /// always assigned, though it may be empty.
    /// </summary>
    static void GetActionByType(ref BroadcastBrief brief, JSONObject json)
    {
        int broadcast_type = brief.m_type;
        Hashtable action_params = new Hashtable();

        DataTable table = DataManager.GetTable("game_broadcast");
        if (null == table)
        {
            return;
        }
        JSONObject data = table.m_data;
        if (!JSONObject.IsValid(data))
        {
            return;
        }

        JSONObject broadcast_json = data[broadcast_type.ToString()];
        if (!JSONObject.IsValid(broadcast_json))
        {
            return;
        }

        JSONObject action_name_json = broadcast_json["action_name"];
        if (!JSONObject.IsValid(action_name_json))
        {
            return;
        }

        brief.m_action = action_name_json.str;

        JSONObject action_params_json = broadcast_json["param_names"];
        if (JSONObject.IsValid(action_params_json))
        {
            if (JSONObject.IsValid(json))
            {
                // Pairs each name in param_names with the value at the same position in json,
                // skipping names beyond json's length. For example, names ["id","tab"] with values
                // ["305","main"] give id→305 as an int and tab→"main" as a string. Hashtable.Add
                // throws if param_names repeats a name.
                for (int index = 0, index_count = action_params_json.list_count;
                    index < index_count; ++index)
                {
                    if (json.list_count > index)
                    {
                        int temp = 0;
                        if (int.TryParse(json[index].str, out temp))
                        {
                            action_params.Add(action_params_json[index].str, temp);
                        }
                        else
                        {
                            action_params.Add(action_params_json[index].str, json[index].str);
                        }
                    }
                }
            }
        }

        brief.m_action_params = action_params;
    }   
}
