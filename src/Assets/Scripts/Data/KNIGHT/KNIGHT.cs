/*
 * Knight data: selection and activity status enums, a list brief, buff entries, a full detail
 * record, and a position that can hold an assigned knight.
 */
using UnityEngine;
using System.Collections.Generic;
public enum KNIGHT_SELECT_STATUS
{
    HAVE_KNIGHT,
    NO_KNIGHT,
    HAVE_ASSIGNED_KNIGHT,
    LOCK_KNIGHT,
    DISPATCHED_KNIGHT
};

public enum KNIGHT_STATUS
{
    NORMAL,
    MARCHING,
    ASSIGNED
};


public struct KnightBrief
{
    public int m_id;
    public string m_name;
    public int m_level;
    public string m_icon_name;
    public string m_icon_name_small;

};


public struct KnightBuffBrief
{
    public int m_id;
    public int m_time;
    public float m_num;
    public int m_type;

};

public struct KnightDetail
{
    public int m_id;
    /// <summary>
    /// m_status is an int; read as KNIGHT_STATUS it gives NORMAL 0, MARCHING 1 or ASSIGNED 2.
    /// </summary>
    public int m_status;
    public int m_pos_id;
    public int m_total_exp;
    public long m_action_id;
    public List<KnightBuffBrief> m_march_buff_brief;
    public string m_name;
    public int m_level;
    public int m_cur_exp;
    public int m_level_up_exp;
    public bool m_can_level_up;
    public bool m_is_assigned;
    public int m_salary;
    public string m_icon_name;
    public string m_icon_name_small;
};

public struct KnightPosition
{
    public int m_id;
    public string m_name;
    public string m_desc;
    public bool m_is_assigned;
    public List<KnightBuffBrief> m_buff_list;
    /// <summary>
    /// KnightDetail is a struct, so assigning this field copies its value fields while
    /// m_march_buff_brief stays a shared list reference.
    /// </summary>
    public KnightDetail m_assigned_knight_detail;
};
