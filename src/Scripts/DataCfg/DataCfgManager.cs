/*
 * Plain data holders for synchronised data tables. DataTable carries one table's payload, either
 * as a JSON object or as binary JSON bytes, along with its timestamp, sequence numbers, server ids
 * and merge mode. It also holds enums and a window-name lookup for the wall training screen.
 * DataTableBrief carries a table's name, md5, length and sync flags.
 */
using JsonFx.Json;
using Pathfinding.Ionic.Zip;

using UnityEngine;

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

    // 城墙训练界面使用的定义
    public enum BUILDING_ID
    {
        CITY_WALL = 36,
    }

    public enum ACTION_CATEGORY
    {
        TRAIN = MainModel.ENUM_ACTION_RELATION.COUNT,
    }

    // 需求检查结果（DataUtil.GetRequireCheckResult）
    public enum REQUIREMENT_STATE
    {
        RELY = 3,       // 缺少前置建筑
        LOCK = 3,       // 前置条件不满足
    }

    // 需求类型（Requirement.m_type）
    public enum RESOURCE_REQIREMENT_TYPE
    {
        MATERIAL = 3,       // 资源
        TROOP = 6,          // 人口
        BUILDING = 7,       // 建筑等级
        STUDY = 8,          // 研究等级
        LODGE = 31,         // 某类建筑的等级
        CITY_LEVEL = 38,    // 时代
        ACHIEVLEVEL = 45,   // 龙等级
    }

    public enum RESOURCE_REQUIRE_ID
    {
        /// <summary>
        /// Members alias RESOURCE_ID values, so a cast between the two enums keeps the same number.
        /// </summary>
        COIN = RESOURCE_ID.GOLD,
        FOOD = RESOURCE_ID.FOOD,
    }

    public enum WindowName
    {
        TROOP_TRAINING_POP,
        ERROR,
    }

    public static string WindowNameString(WindowName name)
    {
        switch (name)
        {
            case WindowName.TROOP_TRAINING_POP:
                return "TroopTrainingPop";
            case WindowName.ERROR:
                return "Error";
        }
        // Fallback for values outside the two cases; for example, (WindowName)5 returns "5".
        return name.ToString();
    }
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
