/*
 * Manor data: status, icon and bonus-page enums, plus structs for the owner, one alliance ranking
 * row and everything a manor tile needs for display.
 */
using UnityEngine;
using System.Collections.Generic; 

public enum MANOR_STATUS
{
    NONE,
    PEACE,
    NORMAL,
    FIGHT
}


public struct ManorOwnerData
{
    public int m_id;
    public string m_name;
    public int m_vip_level;
    public int m_city_pos;//王城coord_mark
    public int m_avatar; 
    public int m_sid;
};


public enum MANOR_ICON_ID
{
    OCCUPY = 0,
    BONUS  = 1,
    RESEARCH = 2,
    LOYOLA = 3,
    TRAITOR = 4,
    TAX = 5,
    /// <summary>
    /// RANK follows TAX = 5 without a value, so it is 6.
    /// </summary>
    RANK
};

public enum MANOR_BONUS_PAGE_TYPE
{
    BUFF_PAGE,
    TAX_PAGE,
    LOYOLA_TITLE,
    TRAITOR_TITLE
};


public struct ManorRank
{
    public int m_aid;
    public string m_al_nick_name;
    public string m_al_name;
    public long m_total_time;
    public long m_start_time;
    public long m_real_total_time;
}


public struct ManorTileNeedData
{
    public string m_manor_name;
    public Coord m_player_coord;
    public List<Title> m_title_list;
    public StationTroop m_station_troop;
    public AllianceBrief m_al_brief;
    public ManorOwnerData m_owner_data;
    /// <summary>
    /// m_status is an int; if it is read as MANOR_STATUS, a zeroed struct gives NONE.
    /// </summary>
    public int m_status;
    public long m_status_end_time;
    public int m_type;
};
