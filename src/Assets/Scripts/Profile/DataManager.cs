/*
 * Keeps the client's copy of server data tables. Network responses, push messages, bundled
 * protobuf data and locally supplied JSON all become DataTableBrief entries keyed by table name,
 * and DataTable objects are built from those briefs either at once or lazily in GetTable. Every
 * brief and table takes its sequence number from one shared counter, and GetTable rebuilds a table
 * whenever its brief carries a higher number. Changed table names are queued with their NetParam,
 * and DataUpdate broadcasts an action_<name>_update message for each once LoginOver is true.
 * Per-request local layers are stacked over a server table by GetTable and pruned by AddTable when
 * a response with an equal or later request sequence arrives; Init must run before any loader.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Pomelo.DotNetClient;
using client_netio_protocol;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Note : 配置表的处理（读取，数据保存等等）
/// </summary>
public class DataManager
{
    /// <summary>
    /// Built tables by name. A table here may be older than its brief in s_basic_database, and
    /// GetTable rebuilds it in that case.
    /// </summary>
    private static Dictionary<string, DataTable> s_database;    //数据库

    /// <summary>
    /// Names queued for an update broadcast, with no duplicates; DataUpdate drains it, and it keeps
    /// growing while LoginOver is false.
    /// </summary>
    private static BetterList<string> s_last_update_datas;      //发生变更的协议名数组

    /// <summary>
    /// Per table, a list of local layers, each tagged with the request sequence number that created
    /// it; GetTable folds them over the server table in list order.
    /// </summary>
    private static Dictionary<string, List<DataTable>> s_local_database;        // 局部协议

    /// <summary>
    /// Latest brief per table name, the source GetTable builds from; LoadDataBytes writes its split
    /// payload briefs straight into this dictionary.
    /// </summary>
    private static Dictionary<string, DataTableBrief> s_basic_database;  //基本信息（md5等等taif）

    /// <summary>
    /// Second record of the latest brief per table; IsNeedUpdateModuleTable compares timestamps
    /// against it, and AddModuleTableBrief stores payload-free copies here.
    /// </summary>
    private static Dictionary<string, DataTableBrief> s_basic_module_database;    //基本信息的备份

    /// <summary>
    /// Results of StringSplit, returned as int; any non-zero value stops the split and rolls back
    /// the names that call added.
    /// </summary>
    public enum SPLIT_ERROR
    {
        NORMAL = 0,
        HEADER_OUT_OF_INDEX = -1,
        DATA_OUT_OF_INDEX = -2,
        FORMAT_ERR = -3,
    }

    /// <summary>
    /// 102400 bytes; sizes both decryption buffers and is the output limit passed to
    /// DecryptContent.
    /// </summary>
    public static int RESPONSE_LENGTH = 1024 * 100;  // 接收数据的临时空间

    public static bool WRITE_PROTOCOL = true; // 保存服务器协议配置文件，设置true会在StreamingAssets/protocol中保存每一个协议对应的文件

    private static bool s_login_over = false;      // 登录流程是否已经完成

    private static bool s_has_play_kvk_anim = false;  // 是否已经播放开始kvk动画，重连不需要重新播放

    private static bool s_is_playing = true;  // true : 完成, false : 表示需要中断执行

    /// <summary>
    /// Receives decrypted output. StringSplit reads it from index 0 and stops at the first zero
    /// byte, and the buffer is shared by every decryption.
    /// </summary>
    private static byte[] s_data_bytes = new byte[RESPONSE_LENGTH];  // 用于本地数据解密时候的填充

    /// <summary>
    /// Second buffer of the same size, handed to DecryptContent together with s_data_bytes.
    /// </summary>
    private static byte[] s_data_bytes_temp = new byte[RESPONSE_LENGTH];

    /// <summary>
    /// One counter stamps every brief and table this class creates. Because it only increases, a
    /// higher value means a newer brief, which GetTable's staleness check relies on. UnInit does
    /// not reset it.
    /// </summary>
    private static long m_data_refresh_seq = 0;         // 用于记录数据刷新的序列号

    /// <summary>
    /// Holds the NetParam, or null, that last touched each queued table; UpdateTable passes it to
    /// listeners and DataUpdate empties it after each flush.
    /// </summary>
    private static System.Collections.Hashtable m_net_param_hash = new System.Collections.Hashtable();   //<key = table_name, value = net_param>

    /// <summary>
    /// Creates every dictionary and subscribes LoadPushData to push messages; loaders called before
    /// this would find null dictionaries.
    /// </summary>
    public static void Init()
    {
        s_database = new Dictionary<string, DataTable>();
        s_last_update_datas = new BetterList<string>();
        s_basic_database = new Dictionary<string, DataTableBrief>();
        s_basic_module_database = new Dictionary<string, DataTableBrief>();
        MsgManager.AddListener("data:push_data", LoadPushData);
        s_local_database = new Dictionary<string, List<DataTable>>();
    }

    /// <summary>
    /// Empties the caches and clears the login flag so later loads queue updates instead of
    /// broadcasting them; the listener added in Init stays registered and the sequence counter
    /// keeps counting.
    /// </summary>
    public static void UnInit()
    {
        s_database.Clear();
        s_last_update_datas.Clear();
        s_basic_database.Clear();
        s_basic_module_database.Clear();
        s_local_database.Clear();
        s_login_over = false;
    }

    public static bool LoginOver
    {
        get { return s_login_over; }
        // Switching to true flushes every update queued before login, so listeners receive the
        // data that arrived during the login flow; setting false only stops later broadcasts.
        set 
        {
            s_login_over = value;
            if (s_login_over)
            {
                DataUpdate();
            }
        }
    }

    public static bool HasPlayKvkEffect
    {
        get { return s_has_play_kvk_anim; }
        set { s_has_play_kvk_anim = value; }
    }

    public static bool IsPlaying
    {
        get { return s_is_playing; }
        set { s_is_playing = value; }
    }

    // 载入动态或者本地数据
    public static bool LoadLocalTable(string table_name, JSONObject json)
    {
        // Stores the JSON as a ready table with a fresh brief, queues its name with no NetParam,
        // and broadcasts at once when login has finished.
        SetTable(table_name, json);
        AddLastUpdateData(table_name, null);
        if (s_login_over)
        {
            DataUpdate();
        }
        return true;
    }

    // 载入动态或者本地数据
    public static bool LoadLocalTable(string table_name, byte[] bytes_data)
    {
        // Same as the JSON overload but keeps raw bytes; the table's m_data stays null, so
        // SetTable writes no protocol file for it.
        SetTable(table_name, null, null, bytes_data);
        AddLastUpdateData(table_name, null);
        if (s_login_over)
        {
            DataUpdate();
        }
        return true;
    }

    // 载入动态或者本地数据
    public static bool LoadLocalTableList(JSONObject json)
    {
        // Each top-level key of the JSON becomes its own table holding that key's value; all names
        // are queued and flushed together in one DataUpdate.
        BetterList<string> keys = json.keys;
        for (int i = 0; i < json.keys_count; ++i)
        {
            SetTable(keys[i], json[keys[i]]);
            AddLastUpdateData(keys[i], null);
        }
        if (s_login_over)
        {
            DataUpdate();
        }
        return true;
    }

    // 推送数据
    public static void LoadPushData(System.Collections.Hashtable param)
    {
        // Handles server push messages. Unlike LoadDataSocket it passes no request sequence to
        // AddTable, so local layers are left in place, and it queues names with a null NetParam.
        Package pkg = (Package)param["pkg"];
        if (pkg == null)
        {
            Debugger.LogError("[push data]Push data is null");
            return;
        }

        // Only the first response's codes decide acceptance: a non-zero ret_code is still accepted
        // when fresh_code is 1, otherwise the whole package is dropped.
        int ret_code = pkg.m_response_list[0].ret_code;
        Debugger.Log("[push data]seq:" + pkg.m_response_list[0].seq + ", time:" + pkg.m_response_list[0].game_time);

        int refresh_code = 0;
        refresh_code = pkg.m_response_list[0].fresh_code;
        if (ret_code != 0 && refresh_code != 1)
        {
            Debugger.LogError("[push data]refresh code:" + refresh_code);
            return;
        }

        //add header
        {
            // A synthetic res_header brief carrying the response time replaces the previous one in
            // both brief dictionaries; it carries no payload.
            DataTableBrief header_brief_tmp = new DataTableBrief();
            header_brief_tmp.m_table_name = "res_header";
            header_brief_tmp.m_timestamp = pkg.m_response_list[0].game_time;
            header_brief_tmp.m_seq_num = m_data_refresh_seq++;

            if (s_basic_module_database.ContainsKey("res_header"))
            {
                s_basic_module_database.Remove("res_header");
            }
            s_basic_module_database.Add("res_header", header_brief_tmp);

            if (s_basic_database.ContainsKey("res_header"))
            {
                s_basic_database.Remove("res_header");
            }
            s_basic_database.Add("res_header", header_brief_tmp);
        }

        for (int i = 0; i < pkg.m_response_list.Count; ++i)
        {
            ClientResponse response = pkg.m_response_list[i];

            for (int j = 0; j < response.table_dom_data.Count; ++j)
            {
                TableDomData table_dom_data = response.table_dom_data[j];

                // Each table entry becomes a brief that is stored and built into a table
                // immediately, so the data is ready before the update broadcast.
                DataTableBrief brief = new DataTableBrief();
                brief.m_table_name = table_dom_data.table_name;
                brief.m_update_type = table_dom_data.updt_type;
                brief.m_seq_num = table_dom_data.seq;
                brief.m_dom_type = table_dom_data.dom_type;
                brief.m_byte_data = table_dom_data.dom_data;
                brief.m_timestamp = response.game_time;
                // The counter value overwrites the server seq assigned above; only this
                // client-side number is compared later in GetTable.
                brief.m_seq_num = m_data_refresh_seq++;

                // Logs when the stored module brief is newer than this one; the returned value is
                // not consulted here.
                IsNeedUpdateModuleTable(brief);

                if (s_basic_module_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_module_database.Remove(brief.m_table_name);
                }
                s_basic_module_database.Add(brief.m_table_name, brief);

                if (s_basic_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_database.Remove(brief.m_table_name);
                }
                s_basic_database.Add(brief.m_table_name, brief);

                AddTable(brief.m_table_name, brief);
                AddLastUpdateData(brief.m_table_name, null);
            }
        }

        // Pending names are flushed only after login; before that they stay queued for the
        // LoginOver setter.
        if (LoginOver)
        {
            DataUpdate();
        }
    }

    // 统一接收处理socket message方式
    public static int LoadDataSocket(NetParam net_param)
    {
        // Handles responses already decoded into NetParam.m_socket_response_list. Returns -1 for a
        // null param, otherwise the first response's ret_code, which can be non-zero when
        // fresh_code is 1.
        if (net_param == null)
        {
            return -1;
        }

        int ret_code = net_param.m_socket_response_list[0].ret_code;
        Debuger.Log("[seq]:" + net_param.m_seq_num + ", time:" + TimerManager.GameTime() + ", ret_code:" + ret_code);

        int refresh_code = 0;
        refresh_code = net_param.m_socket_response_list[0].fresh_code;
        if (ret_code != 0 && refresh_code != 1)
        {
            return ret_code;
        }

        // For these two service types the first response's sid becomes the current server id
        // before any table is stored.
        if ((int)net_param.m_service_type == 2003 || (int)net_param.m_service_type == 2005)
        {
            MaintainModel.m_cur_sid = net_param.m_socket_response_list[0].sid;
            UserData.SwitchServer(MaintainModel.m_cur_sid);
        }

        //add header
        {
            // The header brief on this path also carries the user and server ids from the first
            // response.
            DataTableBrief header_brief_tmp = new DataTableBrief();
            header_brief_tmp.m_table_name = "res_header";
            header_brief_tmp.m_timestamp = net_param.m_socket_response_list[0].game_time;
            header_brief_tmp.m_seq_num = m_data_refresh_seq++;

            header_brief_tmp.m_uid = (int)net_param.m_socket_response_list[0].uid;
            header_brief_tmp.m_sid = net_param.m_socket_response_list[0].sid;

            if (s_basic_module_database.ContainsKey("res_header"))
            {
                s_basic_module_database.Remove("res_header");
            }
            s_basic_module_database.Add("res_header", header_brief_tmp);

            if (s_basic_database.ContainsKey("res_header"))
            {
                s_basic_database.Remove("res_header");
            }
            s_basic_database.Add("res_header", header_brief_tmp);
        }

        for (int i = 0; i < net_param.m_socket_response_list.Count; ++i)
        {
            ClientResponse response = net_param.m_socket_response_list[i];

            for (int j = 0; j < response.table_dom_data.Count; ++j)
            {
                TableDomData table_dom_data = response.table_dom_data[j];

                // Unlike the push path, the server seq is never read here; the brief is numbered
                // only from the shared counter.
                DataTableBrief brief = new DataTableBrief();
                brief.m_table_name = table_dom_data.table_name;
                brief.m_update_type = table_dom_data.updt_type;
                brief.m_dom_type = table_dom_data.dom_type;
                brief.m_byte_data = table_dom_data.dom_data;
                brief.m_timestamp = response.game_time;
                brief.m_seq_num = m_data_refresh_seq++;

                IsNeedUpdateModuleTable(brief);

                if (s_basic_module_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_module_database.Remove(brief.m_table_name);
                }
                s_basic_module_database.Add(brief.m_table_name, brief);

                if (s_basic_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_database.Remove(brief.m_table_name);
                }
                s_basic_database.Add(brief.m_table_name, brief);

                // Passing the request's sequence makes AddTable discard this table's local layers
                // created by this request or earlier ones.
                AddTable(brief.m_table_name, brief, net_param.m_seq_num);
                // The NetParam is recorded so the later update broadcast can hand it to listeners.
                AddLastUpdateData(brief.m_table_name, net_param);
            }
        }

        // Dropping the response list releases the decoded payloads once they live in the tables.
        net_param.m_socket_response_list = null;

        // When DebugJson serves this request type from local files, the type is flagged through
        // SetReqTypeSave.
        if (DebugJson.LoadLocalJson(net_param.m_request_type))
        {
            DebugJson.SetReqTypeSave(net_param.m_request_type, true);
        }

        // Listeners of action_res_header_update receive the NetParam after all tables are stored
        // but before the per-table broadcasts in DataUpdate.
        System.Collections.Hashtable arg = new System.Collections.Hashtable();
        arg.Add("net_param", net_param);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_res_header_update"), arg);

        if (LoginOver)
        {
            DataUpdate();
        }

        return ret_code;
    }

    /// <summary>
    /// Parses the text response format: a JSON header, then bracketed table records whose payloads
    /// are themselves record streams. Returns -1 for a null param or failed outer split, -2 for an
    /// empty buffer, -3 for an unreadable header, -4 without ret_code, -5 without ret_time_s,
    /// otherwise ret_code. Payload tables are not built here; their new briefs in s_basic_database
    /// make GetTable build them on first use.
    /// </summary>
    private static int LoadDataBytes(NetParam net_param)
    {
        if (net_param == null)
        {
            return -1;
        }
        byte[] buf_data = net_param.m_result.bytes;

        if (buf_data == null || buf_data.Length == 0)
        {
            return -2;
        }
        
        int data_index = 0;
        // Placeholder only; GetResHeader replaces the array with one sized to the header.
        byte[] res_header = new byte[10];

        // data_index ends one past the header's closing brace, where the table records begin.
        if (!GetResHeader(buf_data, ref res_header, ref data_index))
        {
            return -3;
        }

        JSONObject res_header_json = new JSONObject(res_header, false);
        if (!JSONObject.IsValid(res_header_json))
        {
            return -3;
        }

        if (!res_header_json.HasField("ret_code"))
        {
            return -4;
        }
        int ret_code = (int)res_header_json["ret_code"].n;
        LogManager.LocalLog("[seq]:" + net_param.m_seq_num + ", time:" + TimerManager.GameTime() + ", ret_code:" + ret_code);

        int refresh_code = 0;
        // A non-zero ret_code passes only with refresh_code 1; a missing refresh_code counts as 0,
        // so ret_code is returned.
        if (ret_code != 0)
        {
            if (res_header_json.HasField("refresh_code"))
            {
                refresh_code = (int)res_header_json["refresh_code"].n;
            }
            if (refresh_code != 1)
            {
                return ret_code;
            }
        }

        if (!res_header_json.HasField("ret_time_s"))
        {
            return -5;
        }

        if (res_header_json.HasField("sid"))
        {
            MaintainModel.m_cur_sid = res_header_json["sid"].n1;
        }

        //add header
        {
            // Unlike the protobuf paths, this header brief keeps the header bytes with dom type 1,
            // which AddTable parses as JSON when the update type is 0 or 1, and it goes only into
            // s_basic_database.
            DataTableBrief header_brief_tmp = new DataTableBrief();
            header_brief_tmp.m_table_name = "res_header";
            header_brief_tmp.m_timestamp = res_header_json["ret_time_s"].l;
            header_brief_tmp.m_data_len = res_header.Length;
            header_brief_tmp.m_byte_data = res_header;
            header_brief_tmp.m_md5 = string.Empty;
            header_brief_tmp.m_en_flag = 0;
            header_brief_tmp.m_seq_num = m_data_refresh_seq++;
            header_brief_tmp.m_dom_type = 1;

            if (s_basic_database.ContainsKey("res_header"))
            {
                s_basic_database.Remove("res_header");
            }
            s_basic_database.Add("res_header", header_brief_tmp);
        }

        // First pass splits the outer records into a temporary dictionary; need_save is false, so
        // nothing is queued yet.
        Dictionary<string, DataTableBrief> tables_tmp_dic = new Dictionary<string, DataTableBrief>();
        SPLIT_ERROR split_ret = (SPLIT_ERROR)StringSplit(buf_data, ref tables_tmp_dic, data_index);
        if (split_ret != SPLIT_ERROR.NORMAL)
        {
            Debug.LogError("string split failed: " + split_ret);
            return -1;
        }

        // The raw result is released once the outer records hold copies of their payloads.
        net_param.m_result = null;

        foreach (string key in tables_tmp_dic.Keys)
        {
            DataTableBrief brief_tmp = tables_tmp_dic[key];
            // A record is skipped only when IsNeedUpdateModuleTable returns false and DebugJson
            // does not serve this request type locally.
            if (!IsNeedUpdateModuleTable(brief_tmp) && !DebugJson.LoadLocalJson(net_param.m_request_type))
            {
                continue;
            }

            // A payload-free copy of the outer brief becomes the module record used for timestamp
            // checks.
            AddModuleTableBrief(brief_tmp);

            // Flag 1 means the payload goes through DecryptContent first, with its output landing
            // in the shared s_data_bytes buffer.
            if (brief_tmp.m_en_flag == 1)
            {
                int ret = ExternalLib.DecryptContent(brief_tmp.m_byte_data, brief_tmp.m_byte_data.Length , s_data_bytes, RESPONSE_LENGTH, s_data_bytes_temp, RESPONSE_LENGTH, false);
                // On a negative result this record is skipped and an operation log with the codes
                // and lengths is broadcast; the remaining records still proceed.
                if (ret < 0)
                {
                    Debug.LogError("decrypt failed: [" + key + "]  " + ret);

                    string log_content = "[decrypt content error], code:" + ret_code + ", refresh_code:" + refresh_code + ", cmd:" + net_param.m_command + ", data_len:" + brief_tmp.m_byte_data.Length + ", ret:" + ret;
                    System.Collections.Hashtable args_table = new System.Collections.Hashtable();
                    args_table.Add("log_content", log_content);
                    MsgManager.Broadcast(MsgHelper.Action("system", "action_send_operate_log"), args_table);
                }
                else
                {
                    // Second pass splits the inner records straight into s_basic_database with
                    // need_save true, queuing each name and stamping it with the outer record's
                    // timestamp.
                    split_ret = (SPLIT_ERROR)StringSplit(s_data_bytes, ref s_basic_database, 0, true, net_param, brief_tmp.m_timestamp);
                    if (split_ret != SPLIT_ERROR.NORMAL)
                    {
                        LogManager.DebugLog("DataManager string split failed: [" + key + "]  " + split_ret);
                        Debug.LogError("DataManager string split failed: [" + key + "]  " + split_ret);
                    }
                }
            }
            else
            {
                // Plain payloads take the same second pass without decryption; a failure here is
                // only logged, and processing continues with the next record.
                split_ret = (SPLIT_ERROR)StringSplit(brief_tmp.m_byte_data, ref s_basic_database, 0, true, net_param, brief_tmp.m_timestamp);
                if (split_ret != SPLIT_ERROR.NORMAL)
                {
                    LogManager.DebugLog("DataManager string split failed: [" + key + "]  " + split_ret);
                    Debug.LogError("DataManager string split failed: [" + key + "]  " + split_ret);
                }
            }
        }

        if (DebugJson.LoadLocalJson(net_param.m_request_type))
        {
            DebugJson.SetReqTypeSave(net_param.m_request_type, true);
        }

        System.Collections.Hashtable arg = new System.Collections.Hashtable();
        arg.Add("net_param", net_param);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_res_header_update"), arg);

        if (LoginOver)
        {
            DataUpdate();
        }

        return ret_code;
    }

    /// <summary>
    /// Loads a bundled protobuf ClientResponse. It only registers briefs in both brief
    /// dictionaries, so no table is built and no update is queued; GetTable builds each table when
    /// first asked. Returns false when deserialization throws.
    /// </summary>
    public static bool LoadStaticDataPB(byte[] raw_bytes)
    {
        ClientResponse resp = null;
        // The bytes are copied into a MemoryStream and rewound so the deserializer reads from the
        // start.
        using (var stream = new MemoryStream())
        {
            stream.Write(raw_bytes, 0, raw_bytes.Length);
            stream.Position = 0;
            try
            {
                resp = ProtoBuf.Serializer.Deserialize<ClientResponse>(stream);
                Debuger.Log("unserialize static data suc");
            }
            catch (Exception e)
            {
                Debuger.Log("unserialize static data failed, " + e.Message);
                return false;
            }
        }

        for (int i = 0; i < resp.table_dom_data.Count; ++i)
        {
            TableDomData table_dom_data = resp.table_dom_data[i];

            DataTableBrief brief = new DataTableBrief();
            brief.m_table_name = table_dom_data.table_name;
            brief.m_update_type = table_dom_data.updt_type;
            brief.m_seq_num = table_dom_data.seq;
            brief.m_dom_type = table_dom_data.dom_type;
            brief.m_byte_data = table_dom_data.dom_data;
            brief.m_timestamp = resp.game_time;
            brief.m_seq_num = m_data_refresh_seq++;

            if (s_basic_module_database.ContainsKey(brief.m_table_name))
            {
                s_basic_module_database.Remove(brief.m_table_name);
            }
            s_basic_module_database.Add(brief.m_table_name, brief);

            if (s_basic_database.ContainsKey(brief.m_table_name))
            {
                s_basic_database.Remove(brief.m_table_name);
            }
            s_basic_database.Add(brief.m_table_name, brief);
        }

        return true;
    }

    /// <summary>
    /// Protobuf variant of LoadDataBytes: decodes a Package and, like LoadDataSocket, builds each
    /// table at once and queues it with the request's NetParam. Returns -1 for a null param, -2 for
    /// empty bytes, otherwise the first response's ret_code.
    /// </summary>
    private static int LoadDataPB(NetParam net_param)
    {
        if (net_param == null)
        {
            return -1;
        }

        if (net_param.m_result.bytes == null || net_param.m_result.bytes.Length == 0)
        {
            return -2;
        }

        // 将packet协议对象中的成员数据转移走
        // 如果不是这样，第一次处理网络包内容之后，内存中的packet数据对象会包含不需要的网络数据，造成进程的内存浪费，所以将其转移走
        Package pkg = PackageProtocol.decode(net_param.m_result.bytes);

        // The first response's codes gate the whole package, as in the other loaders.
        int ret_code = pkg.m_response_list[0].ret_code;

        int refresh_code = pkg.m_response_list[0].fresh_code;
        if (ret_code != 0 && refresh_code != 1)
        {
            return ret_code;
        }
        
        // The first response's sid always becomes the current server id here, with no service-type
        // check.
        MaintainModel.m_cur_sid = pkg.m_response_list[0].sid;


        //add header
        {
            // On this path the header brief goes only into s_basic_module_database, so
            // s_basic_database keeps its previous res_header entry.
            DataTableBrief header_brief_tmp = new DataTableBrief();
            header_brief_tmp.m_table_name = "res_header";
            header_brief_tmp.m_timestamp = pkg.m_response_list[0].game_time;
            header_brief_tmp.m_seq_num = m_data_refresh_seq++;
            

            if (s_basic_module_database.ContainsKey("res_header"))
            {
                s_basic_module_database.Remove("res_header");
            }
            s_basic_module_database.Add("res_header", header_brief_tmp);
        }

        for (int i = 0; i < pkg.m_response_list.Count; ++i)
        {
            ClientResponse response = pkg.m_response_list[i];

            for (int j = 0; j < response.table_dom_data.Count; ++j)
            {
                TableDomData table_dom_data = response.table_dom_data[j];

                DataTableBrief brief = new DataTableBrief();
                brief.m_table_name = table_dom_data.table_name;
                brief.m_update_type = table_dom_data.updt_type;
                brief.m_seq_num = table_dom_data.seq;
                brief.m_dom_type = table_dom_data.dom_type;
                brief.m_byte_data = table_dom_data.dom_data;
                brief.m_timestamp = response.game_time;
                brief.m_seq_num = m_data_refresh_seq++;

                IsNeedUpdateModuleTable(brief);

                if (s_basic_module_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_module_database.Remove(brief.m_table_name);
                }
                s_basic_module_database.Add(brief.m_table_name, brief);

                if (s_basic_database.ContainsKey(brief.m_table_name))
                {
                    s_basic_database.Remove(brief.m_table_name);
                }
                s_basic_database.Add(brief.m_table_name, brief);


                AddTable(brief.m_table_name, brief, net_param.m_seq_num);
                AddLastUpdateData(brief.m_table_name, net_param);
            }
        }
        // The decoded response list is dropped once the tables have taken the payloads.
        pkg.m_response_list = null;

        if (DebugJson.LoadLocalJson(net_param.m_request_type))
        {
            DebugJson.SetReqTypeSave(net_param.m_request_type, true);
        }

        System.Collections.Hashtable arg = new System.Collections.Hashtable();
        arg.Add("net_param", net_param);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_res_header_update"), arg);

        if (LoginOver)
        {
            DataUpdate();
        }

        return ret_code;
    }

    /// <summary>
    /// net_param must be non-null, since its flag is read before either decoder's own null check.
    /// </summary>
    public static int LoadData(NetParam net_param)
    {
        if (net_param.m_is_pb_data)
        {
            return LoadDataPB(net_param);
        }

        return LoadDataBytes(net_param);
    }
    
    /// <summary>
    /// Broadcasts one update per queued name in queue order, then empties both the queue and the
    /// NetParam map. UpdateTable still checks LoginOver, so a flush before login drops those
    /// updates.
    /// </summary>
    public static void DataUpdate()
    {
        for (int i = 0; i < s_last_update_datas.size; ++i)
        {
            string data_name = s_last_update_datas[i];
            UpdateTable(data_name);
        }
        s_last_update_datas.Clear();
        m_net_param_hash.Clear();
    }
    
    /// <summary>
    /// Returns the table for a name, building it from its brief when it is missing, when DebugJson
    /// serves it locally, or when the cached table's seq is lower than the brief's. Local layers
    /// are then folded over it: a layer with merge type 0 replaces the running result, and any
    /// other layer receives the running result through AddTotalField and becomes the new result.
    /// Example: server table S with layers [A type 1, B type 0] gives A with S's fields added, then
    /// B, so B is returned.
    /// </summary>
    public static DataTable GetTable(string table_name)
    {
        if (s_basic_database.ContainsKey(table_name))
        {
            DataTableBrief brief = s_basic_database[table_name];

            DataTable table;
            if (s_database.ContainsKey(table_name) && !DebugJson.LoadLocalJson(table_name))
            {
                table = s_database[table_name];
                // 出现table存在，但是tabel中的seq_num小于brief的seq_num
                if (table.m_seq_num < brief.m_seq_num)
                {
                    table = AddTable(table_name, brief);
                }
            }
            else
            {
                table = AddTable(table_name, brief);
            }

            // An existing but empty list leaves total_table equal to the server table.
            List<DataTable> local_table_list = GetLocalTableList(table_name);
            if (local_table_list != null)
            {
                DataTable total_table = table;
                for (int i = 0; i < local_table_list.Count; ++i)
                {
                    if (local_table_list[i].m_merge_type == 0)
                    {
                        total_table = local_table_list[i];
                    }
                    else
                    {
                        local_table_list[i].m_data.AddTotalField(total_table.m_data);
                        total_table = local_table_list[i];
                    }
                }
                return total_table;
            }
            return table;
        }

        // A name with no brief is only served when DebugJson has a local file for it; a brief with
        // a fixed seq is created and registered so later calls take the normal path.
        if (DebugJson.LoadLocalJson(table_name))
        {
            DataTableBrief brief = new DataTableBrief();
            brief.m_seq_num = 100;
            brief.m_timestamp = TimerManager.GameTime();
            DataTable table = AddTable(table_name, brief);

            if (s_basic_database.ContainsKey(table_name))
            {
                s_basic_database.Remove(table_name);
            }
            s_basic_database.Add(table_name, brief);
            return table;
        }
        return null;
    }

    /// <summary>
    /// Finds the local layer created by request seq_num. With force_get a miss creates one, seeded
    /// from the server table when one is cached; without force_get a miss returns null.
    /// </summary>
    public static DataTable GetLocalTable(string table_name, bool force_get = false, int merge_type = 0, int seq_num = 0)
    {
        if (s_local_database.ContainsKey(table_name))
        {
            for (int i = 0; i < s_local_database[table_name].Count; ++i)
            {
                if (s_local_database[table_name][i].m_request_seq_num == seq_num)
                {
                    return s_local_database[table_name][i];
                }
            }
        }
        if (force_get)
        {
            JSONObject json = null;
            if (s_database.ContainsKey(table_name))
            {
                // GetTable also applies any pending rebuild and the existing layers, so the seed
                // can already include other layers' data.
                json = GetTable(table_name).m_data;
            }
            return InitLocalTable(table_name, json, merge_type, seq_num);
        }
        return null;
    }

    /// <summary>
    /// Returns the live list, so callers see and can change the same layers that GetTable folds.
    /// </summary>
    public static List<DataTable> GetLocalTableList(string table_name)
    {
        if (s_local_database.ContainsKey(table_name))
        {
            return s_local_database[table_name];
        }
        return null;
    }

    /// <summary>
    /// For each table the request touched, removes the first layer tagged with that request's
    /// sequence; tables with no such layer are left unchanged.
    /// </summary>
    public static void ClearLocalTable(NetParam net_param)
    {
        if (net_param.m_local_table != null)
        {
            for (int i = 0; i < net_param.m_local_table.Count; ++i)
            {
                string table_name = net_param.m_local_table[i];
                if (s_local_database.ContainsKey(table_name))
                {
                    for (int j = 0; j < s_local_database[table_name].Count; ++j)
                    {
                        if (s_local_database[table_name][j].m_request_seq_num == net_param.m_seq_num)
                        {
                            s_local_database[table_name].RemoveAt(j);
                            break;
                        }
                    }
                    if (s_local_database[table_name].Count == 0)
                    {
                        s_local_database[table_name].Clear();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties every non-empty layer list and broadcasts an update for each, then broadcasts for
    /// every table the request named, so a table can get two broadcasts. Finally opens the error
    /// popup with the description for m_err_code. These broadcasts ignore LoginOver and carry an
    /// empty argument table.
    /// </summary>
    public static void ClearLocalTableTotalList(NetParam net_param)
    {
        foreach (KeyValuePair<string, List<DataTable>> kv_pair in s_local_database)
        {
            if (kv_pair.Value.Count != 0)
            {
                kv_pair.Value.Clear();

                string action_name = "action_" + kv_pair.Key + "_update";
                System.Collections.Hashtable arg_hash = new System.Collections.Hashtable();
                MsgManager.Broadcast(MsgHelper.Action("data", action_name), arg_hash);
            }
        }

        for (int i = 0; i < net_param.m_local_table.Count; ++i)
        {
            string action_name = "action_" + net_param.m_local_table[i] + "_update";
            System.Collections.Hashtable arg_hash = new System.Collections.Hashtable();
            MsgManager.Broadcast(MsgHelper.Action("data", action_name), arg_hash);
        }

        // show error tips
        {
            string error_msg = DocmData.GetErrorDesc(net_param.m_err_code);
            System.Collections.Hashtable args_hash = new System.Collections.Hashtable();
            args_hash.Add("status", 0);
            args_hash.Add("content", error_msg);
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), args_hash);
        }
    }

    /// <summary>
    /// Drops every layer of one table without broadcasting.
    /// </summary>
    public static void ClearLocalTableTotalList(string table_name)
    {
        if (s_local_database.ContainsKey(table_name))
        {
            s_local_database[table_name].Clear();
        }
    }

    /// <summary>
    /// Creates a local layer and appends it to the table's list, creating the list on first use.
    /// Merge types 0 and 2 start from a copy of data made by serializing and reparsing it, so edits
    /// to the layer do not reach the source object; any other type, or null data, starts from an
    /// empty JSON.
    /// </summary>
    public static DataTable InitLocalTable(string table_name, JSONObject data, int merge_type = 0, long seq_num = 0)
    {
        DataTable local_table = new DataTable();
        // Fixed seq 1 and timestamp 0; layers are matched by m_request_seq_num, not by these
        // fields.
        local_table.m_seq_num = 1;
        local_table.m_timestamp = 0;
        local_table.m_data_type = 0;
        local_table.m_uid = 0;
        local_table.m_sid = 0;
        local_table.m_merge_type = merge_type;
        local_table.m_request_seq_num = seq_num;
        if (data == null)
        {
            local_table.m_data = new JSONObject();
        }
        else
        {
            if (merge_type == 0 || merge_type == 2)
            {
                string json_tmp = data.ToString();
                local_table.m_data = new JSONObject(json_tmp);
            }
            else
            {
                local_table.m_data = new JSONObject();
            }
        }

        if (s_local_database.ContainsKey(table_name))
        {
            s_local_database[table_name].Add(local_table);
        }
        else
        {
            List<DataTable> data_list = new List<DataTable>();
            data_list.Add(local_table);
            s_local_database.Add(table_name, data_list);
        }
        
        return local_table;
    }

    /// <summary>
    /// Replaces the data of the newest layer tagged request_seq_num and broadcasts the table's
    /// update, returning true. If the list exists without such a layer nothing changes and false is
    /// returned; if no list exists a new layer is created from data and false is still returned.
    /// </summary>
    public static bool SetLocalTable(string table_name, JSONObject data, long request_seq_num, int merge_type = 0)
    {
        if (s_local_database.ContainsKey(table_name))
        {
            // Searching from the end finds the most recently added layer first when several share
            // a request seq.
            for (int i = s_local_database[table_name].Count - 1; i > -1; --i)
            {
                if (s_local_database[table_name][i].m_request_seq_num == request_seq_num)
                {
                    s_local_database[table_name][i].m_data = data;
                    UpdateTable(table_name);
                    return true;
                }
            }
            return false;
        }
        else
        {
            InitLocalTable(table_name, data, merge_type, request_seq_num);
        }
        return false;
    }

    /// <summary>
    /// Builds and caches a table from a brief, replacing any cached one, and returns it. The
    /// payload comes from a local JSON file when DebugJson serves the table, otherwise from the
    /// brief: update types 0 and 1 replace the data, any other type merges into the cached table's
    /// JSON.
    /// </summary>
    private static DataTable AddTable(string table_name, DataTableBrief table_brief, long request_seq_num = -1)
    {
        DataTable table = new DataTable();
        table.m_seq_num = table_brief.m_seq_num;
        table.m_timestamp = table_brief.m_timestamp;
        table.m_data_type = 0;
        table.m_uid = table_brief.m_uid;
        table.m_sid = table_brief.m_sid;

        // clear local data when update from server
        if (request_seq_num != -1)
        {
           // When a request seq is given, layers with an equal or lower request seq are dropped
           // because the server result now covers them. Example: layers tagged 3, 5 and 8 with
           // request seq 5 leave only the layer tagged 8.
           List<DataTable> local_table_list = GetLocalTableList(table_name);
           if (local_table_list != null)
           {
               int i = 0;
               while (i < local_table_list.Count)
               {
                   if (local_table_list[i].m_request_seq_num <= request_seq_num)
                   {
                       // release memory
                       local_table_list[i].m_data = null;
                       local_table_list.RemoveAt(i);
                   }
                   else
                   {
                       ++i;
                   }
               }
           } 
        }

        if (DebugJson.LoadLocalJson(table_name))
        {
            // From a debug file, dom type 2 keeps the file's bytes raw beside an empty JSON; other
            // types parse the file text.
            string file_path = Util.GetProtocolPath() + table_name + ".json";
            if (table_brief.m_dom_type == 2)
            {
                table.m_byte_data = CFileUtil.LoadFileBytes(file_path);
                table.m_data = new JSONObject();
            }
            else
            {
                table.m_data = new JSONObject(CFileUtil.LoadFile(file_path));
            }
        }
        else
        {
            if (table_brief.m_update_type == 0 || table_brief.m_update_type == 1)
            {
                // Dom types 1 and 0 differ only in the flag passed to the JSONObject byte
                // constructor; any other dom type keeps the bytes raw beside an empty JSON.
                if (table_brief.m_dom_type == 1)
                {
                    table.m_data = new JSONObject(table_brief.m_byte_data, false);
                }
                else if (table_brief.m_dom_type == 0)
                {
                    table.m_data = new JSONObject(table_brief.m_byte_data, true);
                }
                else
                {
                    table.m_byte_data = table_brief.m_byte_data;
                    table.m_data = new JSONObject();
                }
            }
            else if (s_database.ContainsKey(table_name))
            {
                // Merge is called on the cached table's JSON object and that same object becomes
                // the new table's data; a failed merge is logged and the object is still used.
                JSONObject data = s_database[table_name].m_data;
                if (!data.Merge(table_brief.m_byte_data))
                {
                    Debugger.LogError("Merge json Error!!! table_name:" + table_name + ", tim:" + table.m_timestamp + ", seq:" + table.m_seq_num);
                }
                table.m_data = data;
            }
            else
            {
                // With no cached table to merge into, the payload is parsed as a whole table.
                table.m_data = new JSONObject(table_brief.m_byte_data, true);
            }
        }

        if (s_database.ContainsKey(table_name))
        {
            s_database.Remove(table_name);
        }
        s_database.Add(table_name, table);

        // With WRITE_PROTOCOL on and the table not served from a debug file, the table is written
        // to the protocol folder as formatted JSON, or as raw bytes when it has no JSON.
        if (WRITE_PROTOCOL && !DebugJson.LoadLocalJson(table_name))  // 打开overall之后才存储数据
        {
            string file_path = Util.GetProtocolPath() + table_name + ".json";
            if (table.m_data != null)
            {
                CFileUtil.SaveFile(file_path, table.m_data.ToString(true));
            }
            else
            {
                CFileUtil.SaveObject(table.m_byte_data, file_path);
            }
        }

        // The brief's payload is released here, so the bytes now live only in the table.
        table_brief.m_byte_data = null;

        return table;
    }

    /// <summary>
    /// Broadcasts data/action_&lt;table_name&gt;_update with a hashtable mapping the table name to
    /// its recorded NetParam, when one is recorded. Nothing is sent before login, and the queue is
    /// not touched here.
    /// </summary>
    public static void UpdateTable(string table_name)
    {
        string action_name = "action_" + table_name + "_update";
        if (table_name == "op_md5")
        {
            Debuger.Log("");
        }
        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
        if (m_net_param_hash.ContainsKey(table_name))
        {
            hashtable.Add(table_name, m_net_param_hash[table_name]);
        }
        if (LoginOver)
        {
            MsgManager.Broadcast(MsgHelper.Action("data", action_name), hashtable);
        }
    }

    /// <summary>
    /// Registers a ready table directly: a new brief with a one-byte placeholder payload and length
    /// 0, and a table sharing the brief's seq, so GetTable returns this table without rebuilding
    /// it. The NetParam is recorded only when given; callers queue the name themselves.
    /// </summary>
    public static void SetTable(string table_name, JSONObject data, NetParam net_param = null, byte[] bytes_data = null)
    {

        DataTableBrief brief = new DataTableBrief();
        brief.m_table_name = table_name;
        brief.m_timestamp = TimerManager.GameTime();
        brief.m_seq_num = m_data_refresh_seq++;
        brief.m_data_len = 0;           // 数据长度，校验。json为0
        brief.m_byte_data = new byte[1] { 0 };

        if (s_basic_database.ContainsKey(table_name))
        {
            s_basic_database.Remove(table_name);
        }
        s_basic_database.Add(table_name, brief);


        DataTable table = new DataTable();
        table.m_timestamp = TimerManager.GameTime();
        table.m_seq_num = brief.m_seq_num;
        table.m_data_type = 0;
        table.m_data = data;
        table.m_byte_data = bytes_data;

        if (s_database.ContainsKey(table_name))
        {
            s_database.Remove(table_name);
        }

        if (net_param != null)
        {
            if (m_net_param_hash.ContainsKey(table_name))
            {
                m_net_param_hash.Remove(table_name);
            }
            m_net_param_hash.Add(table_name, net_param);
        }

        s_database.Add(table_name, table);

        // Only JSON data is written to the protocol folder; a bytes-only table is not saved here.
        if (WRITE_PROTOCOL && !DebugJson.LoadLocalJson(table_name))		// 打开overall之后才存储数据
        {
            string file_path = Util.GetProtocolPath() + table_name + ".json";
            if (data != null)
            {
                CFileUtil.SaveFile(file_path, data.ToString(true));
            }
        }
    }

    /// <summary>
    /// Locates the response header as the last '{' before the first '}', where a '{' at index 0 is
    /// not taken, copies that span into res_header and sets cur_index one past the '}'. Example:
    /// x{"r":1}[... gives start 1, end 7, a 7-byte header and cur_index 8. Returns false when no
    /// such pair exists; nested braces are not tracked.
    /// </summary>
    private static bool GetResHeader(byte[] data, ref byte[] res_header, ref int cur_index)
    {
        if (data == null || data.Length == 0)
        {
            return false;
        }

        int first_index = -1;
        int last_index = -1;

        for (int i = 0; i < data.Length; ++i)
        {
            char c = (char)data[i];
            if (c == '{')
            {
                if (i != 0)
                {
                    first_index = i;
                }
            }
            else if (c == '}')
            {
                last_index = i;
                break;
            }
        }

        if (first_index != -1 && last_index != -1 && first_index < last_index)
        {
            res_header = new byte[last_index - first_index + 1];

            Array.Copy(data, first_index, res_header, 0, last_index - first_index + 1);

            cur_index = last_index + 1;

            return true;
        }
        return false;
    }

    // 按照table name拆分数据
    public static int StringSplit(byte[] charArray, ref Dictionary<string, DataTableBrief> tables_dic, long count = 0, bool need_save = false, NetParam net_param = null, long timestamp = 0)
    {
        // Walks the bytes from index count, treating each [name:md5:timestamp:en_flag:length]
        // record as a header followed by its payload, and stores one brief per record in
        // tables_dic. A name already present is replaced only when its md5 differs or DebugJson
        // serves it locally; otherwise the old brief and its seq stay. Scanning stops at a zero
        // byte or the end of the array.
        List<string> key_adds = new List<string>();
        List<string> added_tables = new List<string>();

        int ret = (int)SPLIT_ERROR.NORMAL;
        long array_size = 0;
        long table_idx = -1;
        while (count < (charArray.Length))
        {
            char charValue = (char)charArray[count];
            if (charValue == 0)
            {
                break;
            }
            switch(charValue)
            {
                // 外层[符号
                case '[':
                    // Only the latest '[' counts, so a '[' met before the closing ']' restarts the
                    // header.
                    table_idx = count;
                    count++;
                    break;
                    // 外层]符号
                case ']':
                    {
                        if (table_idx != -1)
                        {
                            // array_size is the header length between the brackets; '[]', or a ']'
                            // with no open '[', is skipped.
                            array_size = count - table_idx - 1;
                            if (array_size <= 0)
                            {
                                table_idx = -1;
                                count++;
                                continue;
                            }
                            byte[] buf_tmp = new byte[array_size];

                            try
                            {
                                Array.Copy(charArray, table_idx + 1, buf_tmp, 0, array_size);
                            }
                            catch
                            {
                                ret = (int)SPLIT_ERROR.HEADER_OUT_OF_INDEX;
                                break;
                            }
                            
                            string str_tmp = System.Text.Encoding.UTF8.GetString(buf_tmp);
                            string[] parse_strs = str_tmp.Split(new char[]{':'});
                            // Fewer than five colon-separated fields is a format error; extra
                            // fields are ignored.
                            if (parse_strs.Length >= 5)
                            {
                                DataTableBrief brief_tmp = new DataTableBrief();
                                try
                                {
                                    brief_tmp.m_table_name = parse_strs[0];
                                    brief_tmp.m_md5 = parse_strs[1];
                                    brief_tmp.m_timestamp = long.Parse(parse_strs[2]);
                                    brief_tmp.m_en_flag = int.Parse(parse_strs[3]);
                                    brief_tmp.m_data_len = long.Parse(parse_strs[4]);
                                    // Every record from this format is marked dom type 1, so
                                    // AddTable parses its payload as JSON when the table is built.
                                    brief_tmp.m_dom_type = 1;
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("start_idx=" + table_idx + ", count=" + count + ", str_tmp=" + str_tmp);
                                    Debug.LogError(e.ToString());
                                    ret = (int)SPLIT_ERROR.FORMAT_ERR;
                                    break;
                                }

                                // The payload position is derived from the ']' index: with en_flag
                                // 1 it starts 11 bytes past ']' and is length minus 2 bytes long,
                                // otherwise it starts 10 bytes past and is length bytes long.
                                // Example: ']' at 40 with length 20 copies bytes 50 to 69
                                // unencrypted, or 51 to 68 when flagged.
                                if (brief_tmp.m_en_flag == 1)
                                {
                                    brief_tmp.m_byte_data = new byte[brief_tmp.m_data_len - 2];
                                    try
                                    {
                                        Array.Copy(charArray, count + 10 + 1, brief_tmp.m_byte_data, 0, brief_tmp.m_data_len - 2);
                                    }
                                    catch
                                    {
                                        ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                        break;
                                    }
                                }
                                else
                                {
                                    brief_tmp.m_byte_data = new byte[brief_tmp.m_data_len];
                                    try
                                    {
                                        Array.Copy(charArray, count + 10, brief_tmp.m_byte_data, 0, brief_tmp.m_data_len);
                                    }
                                    catch
                                    {
                                        ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                        break;
                                    }
                                }

                                // With need_save each record is queued for broadcast and stamped
                                // with the caller's timestamp, even when its md5 is unchanged and
                                // the stored brief is kept below.
                                if (need_save)
                                {
                                    brief_tmp.m_timestamp = timestamp;      // 合并类型的数据，以服务器时间作为umxp上报的时间
                                    AddLastUpdateData(brief_tmp.m_table_name, net_param);


                                    added_tables.Add(brief_tmp.m_table_name);
                                }

                                if (tables_dic.ContainsKey(brief_tmp.m_table_name))
                                {
                                    DataTableBrief brief_old = tables_dic[brief_tmp.m_table_name];
                                    if (brief_old.m_md5 != brief_tmp.m_md5 || DebugJson.LoadLocalJson(brief_tmp.m_table_name))
                                    {
                                        brief_tmp.m_seq_num = m_data_refresh_seq++;

                                        tables_dic.Remove(brief_tmp.m_table_name);
                                        tables_dic.Add(brief_tmp.m_table_name, brief_tmp);
                                        key_adds.Add(brief_tmp.m_table_name);
                                    }
                                }
                                else
                                {
                                    brief_tmp.m_seq_num = m_data_refresh_seq++;

                                    tables_dic.Add(brief_tmp.m_table_name, brief_tmp);
                                    key_adds.Add(brief_tmp.m_table_name);
                                }

                                // Scanning resumes at the ']' index plus 10 plus length for both
                                // flags. Example: ']' at 40 with length 20 resumes at 70.
                                count = count + 10 + brief_tmp.m_data_len;
                                table_idx = -1;
                            }
                            else
                            {
                                Debug.LogError("data header error:<" + str_tmp + ">, start_idx=" + table_idx + ", count=" + count);
                                string correct_str = string.Empty;
                                foreach (string key in key_adds)
                                {
                                    correct_str = correct_str + key + ",";
                                }
                                Debug.LogError("correct add key list = " + correct_str);

                                // A bad header sets FORMAT_ERR, which triggers the rollback below.
                                ret = (int)SPLIT_ERROR.FORMAT_ERR;
                            }
                        }
                        else
                        {
                            count++;
                        }
                    }
                    break;

                case '\\':
                    count++;
                    break;
                default:
                    count++;
                    break;
            }

            // Any error ends the scan after removing every name this call added or replaced,
            // leaving entries this call did not touch.
            if (ret != (int)SPLIT_ERROR.NORMAL)
            {
                // clear correct data when error recive
                for (int i = 0; i < key_adds.Count; ++i)
                {
                    tables_dic.Remove(key_adds[i]);
                }
                break;
            }
        }

        if (ret == (int)SPLIT_ERROR.NORMAL)
        {
            // When DebugJson serves this request type locally and it is not yet marked saved,
            // every table queued in this pass is written to the protocol folder and registered
            // with DebugJson.
            if (need_save && net_param != null)
            {
                if (DebugJson.LoadLocalJson(net_param.m_request_type) && !DebugJson.IsSavedReqType(net_param.m_request_type))
                {
                    Debug.Log("debug req_type=" + net_param.m_request_type + ", table count=" + added_tables.Count);
                    for (int i = 0; i < added_tables.Count; ++i)
                    {
                        string table_name = added_tables[i];
                        if (tables_dic.ContainsKey(table_name))
                        {
                            JSONObject data = new JSONObject((tables_dic[table_name].m_byte_data), false);
                            string file_path = Util.GetProtocolPath() + table_name + ".json";
                            CFileUtil.SaveFile(file_path, data.ToString(true));
                            DebugJson.AddDebugTable(table_name);
                        }
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Records the latest NetParam for the table, replacing any earlier one, and queues the name
    /// once; repeated updates before a flush produce a single broadcast carrying the latest
    /// NetParam.
    /// </summary>
    private static void AddLastUpdateData(string table_name, NetParam net_param)
    {
        if (m_net_param_hash.ContainsKey(table_name))
        {
            m_net_param_hash.Remove(table_name);
        }
        m_net_param_hash.Add(table_name, net_param);

        if (!s_last_update_datas.Contains(table_name))
        {
            s_last_update_datas.Add(table_name);
        }
    }

    /// <summary>
    /// Compares with the stored module brief and logs when the stored timestamp is newer than the
    /// incoming one; it returns true in every case.
    /// </summary>
    private static bool IsNeedUpdateModuleTable(DataTableBrief brief)
    {
        if (s_basic_module_database.ContainsKey(brief.m_table_name))
        {
            DataTableBrief last = s_basic_module_database[brief.m_table_name];

            // last需要>cur 
            if (last.m_timestamp > brief.m_timestamp)
            {
                LogManager.CBLog("DataManager IsNeedUpdateModuleTable false: " + last.m_table_name + " , last: " + last.m_timestamp + ", md5: " + last.m_md5+ " , cur: " + brief.m_timestamp + " , md5: " + brief.m_md5);
                Debug.LogError("DataManager IsNeedUpdateModuleTable false: " + last.m_table_name + " , last: " + last.m_timestamp + ", md5: " + last.m_md5 + " , cur: " + brief.m_timestamp + " , md5: " + brief.m_md5);
            }
            return true;

        }
        return true;
    }

    /// <summary>
    /// Stores a copy of the brief's identity fields in the module dictionary with a one-byte
    /// placeholder payload, so the module record never holds table data.
    /// </summary>
    private static void AddModuleTableBrief(DataTableBrief brief)
    {
        DataTableBrief temp_brief = new DataTableBrief();
        temp_brief.m_table_name = brief.m_table_name;
        temp_brief.m_en_flag = brief.m_en_flag;
        temp_brief.m_timestamp = brief.m_timestamp;
        temp_brief.m_seq_num = brief.m_seq_num;
        temp_brief.m_md5 = brief.m_md5;
        temp_brief.m_data_len = 0;
        temp_brief.m_byte_data = new byte[1] { 0 };

        if (s_basic_module_database.ContainsKey(temp_brief.m_table_name))
        {
            s_basic_module_database.Remove(temp_brief.m_table_name);
        }
        s_basic_module_database.Add(temp_brief.m_table_name, temp_brief);
    }

    /// <summary>
    /// Returns the first cached table whose name contains table_name and rewrites table_name to the
    /// full name; which match comes first follows dictionary enumeration order. Returns null when
    /// nothing matches or the search throws.
    /// </summary>
    public static DataTable FindTable(ref string table_name)
    {
        try
        {
            foreach (string key in s_database.Keys)
            {
                if (key.Contains(table_name))
                {
                    table_name = key;
                    return s_database[key];
                }
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the names of cached tables that contain every filter string; an empty filter list
    /// matches all of them. Any exception ends the search and returns what was found so far.
    /// </summary>
    public static List<string> FitlerTable(List<string> fitler_keys)
    {
        List<string> found_keys = new List<string>();

        try
        {
            foreach (string key in s_database.Keys)
            {
                bool complete_match = true;
                for (int i = 0; i < fitler_keys.Count; ++i)
                {
                    if (!key.Contains(fitler_keys[i]))
                    {
                        complete_match = false;
                        break;
                    }
                }
                if (complete_match)
                {
                    found_keys.Add(key);
                }
            }
        }
        catch
        {

        }

        return found_keys;
    }
}
