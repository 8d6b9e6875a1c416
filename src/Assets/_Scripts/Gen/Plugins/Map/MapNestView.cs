/*
 * Renders the nest page for the tile that the controller passes in "map_tile_base", choosing one
 * status tab from ownership, server and alliance state. Two repeating invokes keep it live: one
 * updates the remaining-time label every second, the other recomputes gathering progress and
 * supply left. Each invoke stops itself once the nest page is inactive, and the progress invoke
 * closes the window and asks for map data when collection completes. Reward slots are cached once
 * in view_init and filled from the tile's reward list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapNestView : WindowBaseView 
{
    /// <summary>
    /// Number of reward slots cached in view_init; rewards beyond this count are not shown.
    /// </summary>
    private static int reward_show_count = 4;

    private UIPlayTween m_play_tween = null;
    /// <summary>
    /// Tile last passed in by the controller; the timers and bookmark code read it between
    /// refreshes.
    /// </summary>
    private MapTileBase m_map_tile;
    /// <summary>
    /// Holds the single "nest_page" tab, so SetNestPage always selects that page.
    /// </summary>
    private TabGroup m_map_nest_tab_group = new TabGroup();
    private int m_position_id;
    /// <summary>
    /// Reward slot transforms in index order, built once in view_init and reused by every refresh.
    /// </summary>
    private List<Transform> m_battle_reward_trans_list = new List<Transform>();

    /// <summary>
    /// Widget names passed to the container's Prepare before any lookup by name.
    /// </summary>
    static string[] needAddWidgetObj = new string[]
    {
        "nest_page",
        "progress_bar",
    };
    
    public MapNestView() 
    {
    }

    /// <summary>
    /// The tween targets the window root so open and close can play it forwards and backwards. Slot
    /// names are built from an index prefix produced by Util.AddParam combined with "reward_item".
    /// </summary>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_map_nest_tab_group.AddTab(m_ui_container["nest_page"].transform);
        for (int i = 0; i < reward_show_count; i++)
        {
            m_battle_reward_trans_list.Add(m_ui_container["nest_page"]["rewards_info"][Util.AddParam(i) + "reward_item"].transform);
        }
    }

    /// <summary>
    /// page_state is always 0, so opening always draws the nest page.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        switch (page_state)
        {
            case 0:
                SetNestPage(hash_param);
                break;
            default:
                break;
        }

        yield break;
    }

    /// <summary>
    /// Without a tween the window is hidden directly; with one, only the reverse tween is played.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    void view_refresh(Hashtable hash_param)
    {
        int page_state = 0;
        switch (page_state)
        {
            case 0:
                SetNestPage(hash_param);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills every label of the page from the hashtable and picks the status tab. Both keys must be
    /// present, otherwise the casts throw.
    /// </summary>
    void SetNestPage(Hashtable hash_param)
    {
        m_map_nest_tab_group.SetTab("nest_page");

        m_map_tile = (MapTileBase)hash_param["map_tile_base"];
        m_position_id = (int)hash_param["position_id"];

        SetBookMark();

        // The timer is cancelled before being restarted so that repeated opens and refreshes keep
        // only one running.
        CancelInvoke("RefreshNestLeaveTime");
        InvokeRepeating("RefreshNestLeaveTime", 1.0f, 1.0f);

        // Name and description are filled in through the ref before the labels below read them.
        MapModel.UpdateTileNameDesc(ref m_map_tile);
        // Label arguments are joined with "&", here level then name.
        m_ui_container["nest_page"]["city_name_desc"].text = DocmData.GetEscLabel(43, m_map_tile.m_tile_level + "&" + m_map_tile.m_tile_name);
        m_ui_container["nest_page"]["detail_info"]["desc"].text = m_map_tile.m_tile_desc;
        m_ui_container["nest_page"]["city_location_desc"].text = DocmData.GetEscLabel(60020, m_map_tile.m_server_id + "&" + m_map_tile.m_tile_coord.m_x + "&" + m_map_tile.m_tile_coord.m_y);
        m_ui_container["nest_page"]["detail_info"]["nest_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_NEST_ICON, m_map_tile.m_tile_type);
        // Reward 0 is shown as the supply icon; a type-3 reward uses the small resource icon
        // looked up by its id instead of its own icon name.
        if (m_map_tile.m_wild_base.m_reward_list[0].m_type != 3)
        {
            m_ui_container["nest_page"]["supply_icon"].icon = m_map_tile.m_wild_base.m_reward_list[0].m_icon_name;
        }
        else
        {
            m_ui_container["nest_page"]["supply_icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, (int)m_map_tile.m_wild_base.m_reward_list[0].m_id);
        }
        m_ui_container["nest_page"]["supply_icon"].limit_tex_size = 36;
        long left_time = m_map_tile.m_tile_end_time - TimerManager.GameTime();
        m_ui_container["nest_page"]["detail_info"]["detail_info"]["left_time_root"]["left_time_desc"].text = Util.SecToString(left_time);
        // True once the gathering player count reaches the wild base maximum.
        bool is_collect_full = m_map_tile.m_wild_base.m_max_gather_player_num <= m_map_tile.m_gathering_player_num ? true : false;

        List<Reward> reward_list = new List<Reward>();
        // Starts at index 1 because reward 0 is already shown as the supply icon; with four slots,
        // rewards 1 to 4 are shown.
        for (int i = 1; i < m_map_tile.m_wild_base.m_reward_list.Count; i++)
        {
            Reward r = m_map_tile.m_wild_base.m_reward_list[i];
            reward_list.Add(r);
        }
        FillEquipRewardData(ref m_battle_reward_trans_list, reward_list);

        m_ui_container["nest_page"]["detail_info"]["desc"].active = false;
        // Another player's tile shows the alliance status block with a full name, or label 33015
        // without a valid alliance; the user's own tile shows "(nick)name" or just the name.
        if (m_map_tile.m_owner_id != UserData.GetUserId())
        {
            m_ui_container["nest_page"]["detail_info"]["alliance_status"].active = true;
            m_ui_container["nest_page"]["detail_info"]["owner_status"].active = false;
            if (AllianceModel.IsValidId(m_map_tile.m_alliance_id))
            {
                m_ui_container["nest_page"]["detail_info"]["alliance_status"]["name_desc"].text = DataUtil.GetFullUserName(m_map_tile.m_owner_name, m_map_tile.m_kindom_id, m_map_tile.m_alliance_nick_name);
            }
            else
            {
                m_ui_container["nest_page"]["detail_info"]["alliance_status"]["name_desc"].text = DocmData.GetLabel(33015);
            }
        }
        else
        {
            m_ui_container["nest_page"]["detail_info"]["alliance_status"].active = false;
            m_ui_container["nest_page"]["detail_info"]["owner_status"].active = true;
            if (AllianceModel.IsValidId(m_map_tile.m_alliance_id))
            {
                m_ui_container["nest_page"]["detail_info"]["owner_status"]["name_desc"].text = "(" + m_map_tile.m_alliance_nick_name + ")" + m_map_tile.m_owner_name;
            }
            else
            {
                m_ui_container["nest_page"]["detail_info"]["owner_status"]["name_desc"].text = m_map_tile.m_owner_name;
            }
        }

        //Set the map nest info && page

        if (m_map_tile.m_belong_type == 0)    //归属自己
        {
            // Only this branch passes a progress bar, so only here does the refresh fill the bar
            // and toggle the recall button.
            m_ui_container["nest_page"]["occupied_myself_status"].SetTab();
            m_ui_container["nest_page"]["occupied_myself_status"]["gathering_player_num_desc"].text = DocmData.GetEscLabel(64044, m_map_tile.m_gathering_player_num + "&" + m_map_tile.m_wild_base.m_max_gather_player_num);
            Transform trans = m_ui_container["nest_page"]["progress_bar"].transform;

            SetBattleLoadResProgress(trans);
            InvokeRepeating("RefreshBattleLoadResProgress", 1.0f, 1.0f);
        }
        else if (UserData.GetServerId() != m_map_tile.m_server_id)
        {
            if (m_map_tile.m_owner_id > 0)
            {
                m_ui_container["nest_page"]["occupied_friend_status"].SetTab();
            }
            else
            {
                m_ui_container["nest_page"]["ally_status"].SetTab();
                m_ui_container["nest_page"]["ally_status"]["gathering_player_num_desc"].text = DocmData.GetEscLabel(64044, m_map_tile.m_gathering_player_num + "&" + m_map_tile.m_wild_base.m_max_gather_player_num);
                m_ui_container["nest_page"]["ally_status"]["cant_occupy_btn"].SetTab();
            }
        }
        else if (m_map_tile.m_owner_id > 0)
        {
            // The running progress timer is cancelled and restarted below, so repeated refreshes
            // do not stack it.
            CancelInvoke("RefreshBattleLoadResProgress");
            Transform trans = null;
            switch (m_map_tile.m_belong_type)
            {
                case 1:     //归属盟友
                    {
                        m_ui_container["nest_page"]["ally_status"].SetTab();
                        m_ui_container["nest_page"]["ally_status"]["gathering_player_num_desc"].text = DocmData.GetEscLabel(64044, m_map_tile.m_gathering_player_num + "&" + m_map_tile.m_wild_base.m_max_gather_player_num);
                        if (is_collect_full)
                        {
                            m_ui_container["nest_page"]["ally_status"]["cant_occupy_btn"].SetTab();
                        }
                        else
                        {
                            m_ui_container["nest_page"]["ally_status"]["occupy_btn"].SetTab();
                        }
                    }
                    break;

                default:    //不归属自己、不属于盟友，那就是其他联盟咯
                    {
                        m_ui_container["nest_page"]["occupied_unfriend_status"].SetTab();
                    }
                    break;
            }

            // trans stays null here, so this call and the timer update only the supply number
            // label.
            SetBattleLoadResProgress(trans);
            InvokeRepeating("RefreshBattleLoadResProgress", 1.0f, 1.0f);
        }
        else
        {
            // An unowned nest prompts the user to join an alliance if they have none; otherwise it
            // shows the gathering count.
            if (UserData.GetAllianceId() <= 0)
            {
                m_ui_container["nest_page"]["no_join_alliance_status"].SetTab();
            }
            else
            {
                m_ui_container["nest_page"]["unoccupied_status"].SetTab();
                m_ui_container["nest_page"]["unoccupied_status"]["gathering_player_num_desc"].text = DocmData.GetEscLabel(64044, m_map_tile.m_gathering_player_num + "&" + m_map_tile.m_wild_base.m_max_gather_player_num);
            }

            m_ui_container["nest_page"]["detail_info"]["name_desc"].text = DocmData.GetLabel(33015);
            m_ui_container["nest_page"]["supply_num_desc"].text = Util.LongValueToCommaString(m_map_tile.m_supply_left_num);
        }
    }


    /// <summary>
    /// Reached on a bookmark rename, when the controller clears the parameters; only the bookmark
    /// icons are updated, from the tile already stored.
    /// </summary>
    private void view_refresh_bookmark(Hashtable map)
    {
        SetBookMark();
    }

    /// <summary>
    /// Hides both icons first, then shows the marked icon when the stored bookmark's type is
    /// non-zero and the not-marked icon otherwise. Both stay hidden for the user's own tile of
    /// server type 1, and for server types other than 4 and 6.
    /// </summary>
    private void SetBookMark()
    {
        BookmarkBrief bookmark_brief = BookmarkModel.GetBookmark(m_map_tile.m_server_id, m_map_tile.m_tile_id);
        m_ui_container["nest_page"]["book_mark_btn"]["marked_icon"].active = false;
        m_ui_container["nest_page"]["book_mark_btn"]["not_mark"].active = false;

        if (m_map_tile.m_belong_type == 0 && m_map_tile.m_server_type == 1) return;

        switch (m_map_tile.m_server_type)
        {
            case 4:
            case 6:
                {
                    if (bookmark_brief.m_type != 0)
                    {
                        m_ui_container["nest_page"]["book_mark_btn"]["marked_icon"].active = true;
                        m_ui_container["nest_page"]["book_mark_btn"]["not_mark"].active = false;
                        m_ui_container["nest_page"]["book_mark_btn"]["marked_icon"].icon = bookmark_brief.m_icon_name;
                        m_ui_container["nest_page"]["book_mark_btn"]["marked_icon"].limit_tex_size = 66;
                    }
                    else
                    {
                        m_ui_container["nest_page"]["book_mark_btn"]["marked_icon"].active = false;
                        m_ui_container["nest_page"]["book_mark_btn"]["not_mark"].active = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Stops itself as soon as the nest page is inactive, so a closed window leaves no running
    /// timer.
    /// </summary>
    private void RefreshNestLeaveTime()
    {
        if (!m_ui_container["nest_page"].active)
        {
            CancelInvoke("RefreshNestLeaveTime");
            return;
        }

        long left_time = m_map_tile.m_tile_end_time - TimerManager.GameTime();

        m_ui_container["nest_page"]["detail_info"]["detail_info"]["left_time_root"]["left_time_desc"].text = Util.SecToString(left_time);
    }

    /// <summary>
    /// Updates the supply label and, when given a transform, the progress bar and the recall
    /// button. Returns true only for status 4 once gathering is complete, in which case it returns
    /// before touching any widget.
    /// </summary>
    private bool SetBattleLoadResProgress(Transform progress_trans = null)
    {
        string left_txt = string.Empty;
        float ratio = 1;
        bool status = true;
        string supply_num = m_map_tile.m_supply_left_num.ToString();
        string txt = Util.LongValueToCommaString(m_map_tile.m_supply_left_num);
        if (m_map_tile.m_action_status == 4)
        {
            //collect time
            long occupy_time = (long)(UnityEngine.Mathf.FloorToInt((TimerManager.GameTime() - m_map_tile.m_occupy_time) * m_map_tile.m_draw_speed / 3600000f + m_map_tile.m_has_load_num));
            //collect the enough time
            long occupy_full_time = (UnityEngine.Mathf.CeilToInt((m_map_tile.m_end_time - m_map_tile.m_occupy_time) * m_map_tile.m_draw_speed / 3600000f + m_map_tile.m_has_load_num));
            //collect the max num
            long occupy_full_num = m_map_tile.m_supply_left_num;

            //calculate the real left num
            long battle_load_res_num = 0;

            // m_all_load_time and m_all_load_rate_list are parallel lists indexed together; each
            // entry adds its own elapsed load, floored separately.
            for (int i = 0; i < m_map_tile.m_all_load_rate_list.Count; i++)
            {
                battle_load_res_num += (UnityEngine.Mathf.FloorToInt((TimerManager.GameTime() - m_map_tile.m_all_load_time[i]) * m_map_tile.m_all_load_rate_list[i] / 3600000f));
            }

            battle_load_res_num += m_map_tile.m_has_load_num;
            long supply_left_num = ((long)m_map_tile.m_supply_left_num - battle_load_res_num);
            txt = Util.LongValueToCommaString(supply_left_num);

            // The goal is the smaller of the remaining supply and the amount reachable by
            // m_end_time.
            if (occupy_full_num > occupy_full_time)
            {
                occupy_full_num = occupy_full_time;
            }

            left_txt = DocmData.GetEscLabel(8, Util.LongValueToString(occupy_time, 1) + "&" + Util.LongValueToString(occupy_full_num, 1));
            // Example: 700 gathered toward a goal of 1000 gives a slider value of 0.7.
            ratio = occupy_time * 1.0f / occupy_full_num;

            //CheckSelfReach
            long left_supply_num = m_map_tile.m_supply_left_num - occupy_time;
            // Clamped so the shown remaining supply never goes below zero.
            if (left_supply_num < 0)
            {
                left_supply_num = 0;
            }
            supply_num = Util.LongValueToCommaString(left_supply_num);

            // Completion is reached by this tile's own gathering hitting the goal or by all loads
            // together using up the supply.
            if (occupy_time >= occupy_full_num || battle_load_res_num >= m_map_tile.m_supply_left_num)
            {
                return true;
            }
        }
        else if (m_map_tile.m_action_status == 6 || m_map_tile.m_action_status == 0)
        {
            left_txt = DocmData.GetLabel(10045);
            ratio = 1;
        }
        else if (m_map_tile.m_action_status == 100 || m_map_tile.m_action_status == 2)
        {
            left_txt = DocmData.GetLabel(10054);
            ratio = 1;
        }
        else
        {
            status = false;
        }

        if (progress_trans != null)
        {
            m_ui_container[progress_trans].text = left_txt;
            m_ui_container[progress_trans].sliderValue = ratio;
            m_ui_container[progress_trans].active = status;

            // The recall button is visible only while status is 4 and is hidden in every other
            // status.
            if (m_map_tile.m_action_status == 4)
            {
                if (!m_ui_container["nest_page"]["occupied_myself_status"]["recall_btn"].active)
                {
                    m_ui_container["nest_page"]["occupied_myself_status"]["recall_btn"].active = true;
                }
            }
            else
            {
                m_ui_container["nest_page"]["occupied_myself_status"]["recall_btn"].active = false;
            }
        }

        m_ui_container["nest_page"]["supply_num_desc"].text = txt;


        return false;
    }

    /// <summary>
    /// Repeating timer: passes the progress bar only for the user's own tile (belong type 0); on
    /// completion it stops itself, closes the window, refreshes that tile and broadcasts a map data
    /// request.
    /// </summary>
    private void RefreshBattleLoadResProgress()
    {
        //close the map nest
        if (!m_ui_container["nest_page"].active)
        {
            CancelInvoke("RefreshBattleLoadResProgress");
            return;
        }

        Transform progress_trans = null;
        if (m_map_tile.m_belong_type == 0)
        {
            progress_trans = m_ui_container["nest_page"]["progress_bar"].transform;
        }
        if (SetBattleLoadResProgress(progress_trans))
        {
            CancelInvoke("RefreshBattleLoadResProgress");
            MsgManager.Broadcast(MsgHelper.Action("MapNest", "action_close"), new Hashtable());
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }
    }
    
    /// <summary>
    /// Fills slot i from reward i and hides slots that have no reward, so a list shorter than the
    /// slot count leaves the trailing slots inactive.
    /// </summary>
    private void FillEquipRewardData(ref List<Transform> trans_list, List<Reward> reward_list)
    {
        for (int i = 0; i < trans_list.Count; i++)
        {
            Transform tran = trans_list[i];

            if (i < reward_list.Count)
            {
                Reward reward = reward_list[i];
                m_ui_container[tran].active = true;
                // Type-1 rewards are set through RewardUtil and show a "*count" label; other types
                // assign the reward to the icon widget and hide the count.
                if (reward.m_type == 1)
                {
                    RewardUtil.SetReward(m_ui_container[tran]["reward_item_icon"].transform, reward, true, true);
                    m_ui_container[tran]["reward_num_desc"].active = true;
                    m_ui_container[tran]["reward_num_desc"].text = "*" + Util.LongValueToCommaString(reward.m_num);
                }
                else
                {
                    m_ui_container[tran]["reward_item_icon"].reward = reward;
                    m_ui_container[tran]["reward_num_desc"].active = false;
                }
                // These reward types hide the level widget; for every other type its visibility is
                // left as it was.
                switch (reward.m_type)
                {
                    case 24:
                    case 35:
                    case 25:
                    case 33:
                    case 32:
                        {
                            m_ui_container[tran]["level_info"].active = false;
                        }
                        break;
                }
            }
            else
            {
                m_ui_container[tran].active = false;
            }
        }
    }

    /// <summary>
    /// Writes the literal label text and empty icons into slot "[0]reward_item" under the given
    /// transform.
    /// </summary>
    void SetRewardItem(Transform trans, int index)
    {

        m_ui_container[trans]["[0]reward_item"]["reward_item_level_desc"].text = "reward_item_level_desc";
        m_ui_container[trans]["[0]reward_item"]["reward_item_icon"].icon = string.Empty;
        m_ui_container[trans]["[0]reward_item"]["reward_item_quality_icon"].icon = string.Empty;
    }
}
