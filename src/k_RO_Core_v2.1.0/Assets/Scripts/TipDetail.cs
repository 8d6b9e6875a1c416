/*
 * Carries one tip's data (type, icon, reward, texts, music, animation, ordering and timing), with
 * the constructor setting type fields to -1 and strings to empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipDetail
{
    public int m_tip_type;
    public string m_icon_name;
    public Reward m_reward;
    public string m_title;
    public string m_content;
    public int m_music;
    public int m_content_type;
    public int m_war_status;
    public List<int> m_resource_list;
    public string m_anim_name;
    public bool m_is_top;
    public int m_display_order;
    public float m_stay_time;
    public float m_delay_time;

    public TipDetail()
    {
        m_tip_type = -1;
        m_reward.m_type = -1;
        m_icon_name = string.Empty;
        m_title = string.Empty;
        m_content = string.Empty;
        m_music = 76;
        m_content_type = -1;
        m_resource_list = new List<int>();
        // An offset of 0.5 gives a stay of 1.5; any offset of 2 or more clamps to 0 instead of
        // going negative.
        m_stay_time = Mathf.Max(2f - TipModel.m_offset_time, 0f);
        m_anim_name = "default";
        m_display_order = 0;
        m_delay_time = 0f;
    }
}
