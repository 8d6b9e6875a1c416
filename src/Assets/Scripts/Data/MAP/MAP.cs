/*
 * Map data: arrow colours, idol status, a per-player tile cache node, idol summary and rank rows,
 * a rectangular area and a used-flag node.
 */
using UnityEngine;
using System.Collections;

public enum MAP_ARROW
{
    BLUE = 0,
    LIGHT_YELLOW,
    DEEP_YELLOW,
    BULE_PURPLE,
    ENEMY_RED,
}

public enum MAP_IDOL_STATUS
{
    UNKNOWN = 0,
    BUFF_PERIOD,
    QUIET_PERIOD,
    CONQEST_PERIOD,
    PEACE_TIME,
    STARTED,
    BANNER_RECEIVED,
    GATHER_STAGE_OVER,
}

//玩家缓存节点
public struct MapCacheNode
{
	public long m_cache_time; // 时间x秒后不再刷新节点
	/// <summary>
	/// Hashtable is untyped, so keys and values come back as object and need casts; a default node
	/// leaves this field null.
	/// </summary>
	public Hashtable m_tile_cache; //Key is Coord_H::Coord_V ,Value is tileData
};


public struct MapIdolBiref
{
	public int m_id;
	public string m_name;
	/// <summary>
	/// A zeroed struct has status 0, which is UNKNOWN.
	/// </summary>
	public int m_status; //MAP_IDOL_STATUS
	public long m_end_time;
	public int m_owner_alliance_id;
	public string m_owner_alliance_nick_name;
	public string m_owner_alliance_name;
	public int m_owner_kid;
};

public struct MapIdolRank
{
    public int m_alliance_id;
    public string m_alliance_nick_name;
    public string m_alliance_name;
    public int m_point;
    public int m_rank;
    public int m_ksid;
};

//玩家地图区域
public struct MapArea
{
	public int m_min_x;
	public int m_min_y;

	public int m_max_x;
	public int m_max_y;
};

//坐标点
public struct MapNode
{
	public int m_id;
	public bool m_used;
};
