using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class DebugCommandModel
{
public DebugCommandModel()
{
}

public static void Init()
{
    CreateDefaultTableFile();
}

private static void CreateDefaultTableFile()
{
    List<string> tables = DebugJson.GetDebugTableList();
    foreach (string name in tables)
    {
        // Existing files are kept, so earlier edits survive later runs.
        if (!ExistTabelFile(name))
        {
            SetDefaultTableFile(name);
        }
    }
}

private static void SetDefaultTableFile(string table_name)
{
    TextAsset def_json_text = Resources.Load("SvrDataDefault/" + table_name) as TextAsset;
    // If the default resource is missing, the error is logged and that table gets no file.
    if (def_json_text == null)
    {
        Debug.LogError("SetDefaultTableFile Error! SvrDataDefault/" + table_name);
        return;
    }

    SaveTableFile(table_name, new JSONObject(def_json_text.text));
}

public static bool HandleRequest(NetParam param)
{
    bool ret = true;
    // The cast throws if the caller passes a NetParam that is not an MdNetParam.
    MdNetParam mdnet_param = (MdNetParam)param;
    string command = mdnet_param.m_command;
    switch(command)
    {
        case "item_use":
            HandleUseItem(mdnet_param);
            break;
        default:
            // Unknown commands get error code -1 and still go through NetOverCallBack.
            ret = false;
            break;
    }

    if (ret)
    {
        NetProtoBase.SetErrCode(mdnet_param.m_seq_num, 0);
    }
    else
    {
        Debug.LogError("DebugCommandModel.HandleRequest Error! " + mdnet_param.m_command);
        NetProtoBase.SetErrCode(mdnet_param.m_seq_num, -1);
    }

    NetOverCallBack(param);

    return ret;
}

private static void NetOverCallBack(NetParam param)
{
    if (param.m_err_code == 0)
    {
        Hashtable evt_tbl0 = new Hashtable();
        evt_tbl0.Add("net_param", param);
        if (param.m_suc_callback != null)
        {
            param.m_suc_callback(param);
        }
    }
    else
    {
        Hashtable evt_tbl1 = new Hashtable();
        evt_tbl1.Add("net_param", param);
        if (param.m_fail_callback != null)
        { 
            param.m_fail_callback(param);
        }
    }
}


private static void HandleUseItem(MdNetParam param)
{
    // These unboxing casts need an int under key0 and a long under key1, or they throw.
    int item_id     = (int)param.m_params["key0"];
    long use_num    = (long)param.m_params["key1"];

    Item item = ItemModel.GetItemById(item_id);
    int function_type = item.m_function_type;

    DescItem(item_id, 1);
}

private static void DescItem(int item_id, int num = 1)
{
    JSONObject bag_json = DataManager.GetTable("svr_bag").m_data;
    // The item must already be in item_list. For example, a stored count of 5 minus 1 gives 4.
    num = (int)bag_json["item_list"][item_id.ToString()].l - num;
    JSONObject item_list_json = bag_json["item_list"];
    item_list_json.SetField(item_id.ToString(), new JSONObject((long)num));
    bag_json.SetField("item_list", item_list_json);
    // The cache is updated first and then saved, so the next Init finds the file and keeps it.
    DataManager.SetTable("svr_bag", bag_json, null, null);
    DataManager.UpdateTable("svr_bag");
    SaveTableFile("svr_bag", bag_json);
}

private static void SaveTableFile(string table_name, JSONObject data_json)
{
    // This builds the same path that ExistTabelFile checks.
    string save_path = Util.GetProtocolPath() + table_name + ".json";
    if (data_json != null)
    {
        CFileUtil.SaveFile(save_path, data_json.ToString(true));
    }
    else
    {
        Debug.LogError("SaveTableFile Error! " + table_name);
    }
}

private static bool ExistTabelFile(string table_name)
{
    string save_path = Util.GetProtocolPath() + table_name + ".json";
    bool ret = File.Exists(save_path);
    return ret;
}
}
