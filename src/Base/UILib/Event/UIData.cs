/*
 * Plain data holders for theme-event screens, with no logic beyond resetting fields. The structs
 * are value types, so a default instance has every number at zero and every list null, and Init
 * must be called to mark an id as -1 and a status as INVAILD. ThemeEventDetail gathers a
 * ThemeEventBrief with result, rule and reward lists; KindomResult appears in both brief types and
 * in the detail.
 */
using System.Collections.Generic;
public struct ThemeBasicEventBrief
{
    public long m_id;
    public string m_name;
    public long m_icon_name;
    public ThemeEventStatus m_status;
    public long m_begin_time;
    public long m_end_time;
    public bool m_has_multi_kindom;
    public long m_button_end;
    public bool m_show_rank_score;

    public List<KindomResult> m_sid_list;

    public static long INVALID_ID = -1;

    /// <summary>
    /// Only the id, name, icon, times, multi-kindom flag and status are reset; m_button_end,
    /// m_show_rank_score and m_sid_list keep their current values.
    /// </summary>
    public void Init()
    {
        m_id = INVALID_ID;
        m_name = string.Empty;
        m_icon_name = 0;
        m_begin_time = 0;
        m_end_time = 0;
        m_has_multi_kindom = false;
        m_status = ThemeEventStatus.INVAILD;
    }
}

public struct ThemeEventStatusDetail
{
    public ThemeEventStatus m_status;
    public long m_nearest_time;
    public bool m_should_display;
    public long m_event_id;

    /// <summary>
    /// Only m_status is reset, so m_nearest_time, m_should_display and m_event_id keep whatever the
    /// struct already held.
    /// </summary>
    public void Init()
    {
        m_status = ThemeEventStatus.INVAILD;
    }
}

public struct HistoryThemeEventPlayerDetail
{
    public long last_update_time;
    public long m_event_id;
    public List<HistoryThemeEventPlayerInfo> m_player_list;
    public List<ThemeEventReward> m_event_rewards_list;
    /// <summary>
    /// Each call gives m_player_list a fresh empty list; m_event_rewards_list is not touched.
    /// </summary>
    public void Init()
    {
        last_update_time = 0;
        m_event_id = -1;
        m_player_list = new List<HistoryThemeEventPlayerInfo>();
    }
}

public class ThemeEventBrief
{
    /// <summary>
    /// The int -1 widens to long -1 when stored in m_id.
    /// </summary>
    public static int INVALID_ID = -1;
    public long m_forecast_time;
    public long m_begin_time;
    public long m_end_time;
    public long m_main_button_end;
    public long m_lable_end;
    public int m_user_goal_get;
    public int m_al_goal_get;
    public long m_id;
    public long m_last_update_time;
    public int m_is_kingdom;
    public int m_ui_name;
    public int m_theme_status;
    public string m_title;
    public string m_content;
    public string m_theme_info;
    public string m_victory_reward_title;
    public string m_victory_reward_info;
    public int m_auto_refresh_interval;
    public int m_share_mode;
    public bool m_show_rank_score;
    public bool m_show_contribution_score;

    public List<KindomResult> m_sid_list;

    /// <summary>
    /// The list and string fields are not set here, so they start as null.
    /// </summary>
    public ThemeEventBrief()
    {
        m_id = INVALID_ID;
        m_show_rank_score = false;
        m_show_contribution_score = false;
    }
}

public class KindomResult
{
    public int m_sid;
    public string m_name;
    public int m_rank;
    public long m_score;
    public string m_icon_name;
}

public class ThemeEventReward
{
    public int m_from;
    public int m_to;
    public List<Reward> m_reward_list;
    public bool m_has_get;
}

public class ThemeEventDetail
{
    public ThemeEventBrief m_basic;
    public UserResult m_self_result;
    public AllianceResult m_alliance_result;
    public List<ThemeEventScoreRule> m_score_rule;
    public List<UserResult> m_rank_result;
    public List<AllianceResult> m_alliance_rank_result;
    public List<KindomResult> m_kindom_rank_result;
    public List<Reward> m_top_reward;
    public List<ThemeEventReward> m_user_goal_reward;
    public List<ThemeEventReward> m_rank_reward;
    public List<ThemeEventReward> m_alliance_goal_reward ;
    public List<ThemeAlMember> m_alliance_contribution;
    public List<UserResult> m_kindom_contribution;
    public KindomReward m_kindom_reward;

    /// <summary>
    /// m_basic always exists after construction, while every list and result field starts as null.
    /// </summary>
    public ThemeEventDetail()
    {
        m_basic = new ThemeEventBrief();
    }
}
