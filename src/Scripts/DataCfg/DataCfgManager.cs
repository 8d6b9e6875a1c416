using JsonFx.Json;
using Pathfinding.Ionic.Zip;

using UnityEngine;
using CChessProtocol;

public class DataTable
{
    public long m_timestamp;
    public long m_seq_num;
    public int m_data_type;

    public JSONObject m_data;//protobuf解析
    public byte[] m_byte_data;//binary json格式
    public int m_uid;//服务器ID
    public int m_sid;
    public long m_request_seq_num; // 请求流水号
    public int m_merge_type; // 0-merge 原有数据 1-全量数据
}

public class DataTableBrief
{
    public string m_table_name;
    public string m_md5;
    public long m_timestamp;
    public int m_en_flag;
    public long m_data_len;

    public byte[] m_byte_data;
    // 数据流水号
    public long m_seq_num;
    // 同步数据类型 0-第一次登陆同步或者被动同步 1-主动请求同步
    public int m_update_type;
    public int m_dom_type;
    public bool m_is_bin_json;
    public int m_uid;
    public int m_sid;
}
