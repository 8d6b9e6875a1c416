/*
 * Turns server data updates into queued pop-up windows and keeps the state those windows read
 * back. Init has to run first: it creates the lists, clears the newhand flags and registers each
 * handler with MsgManager. A handler checks a model or the svr_reward_window_new table, fills a
 * PopWindowItem with a plugin name, a Hashtable of params, a display order and usually an
 * m_can_pop predicate, and passes it to PopWindowModel.AddPopWindowItem. The windows then call the
 * static Get, Has and Remove members to read or consume the tips, briefs and flags held here. A
 * few paths broadcast at once instead of queuing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopTipsCtl
{
    /// <summary>
    /// Tip queue fed by AddEventRewardTips and read front first by GetTopEventRewardTips and
    /// RemoveTopEventRewardTips.
    /// </summary>
    private static List<EventRewardTipDetail> m_event_reward_tip_list;
    /// <summary>
    /// Highest reached goal seen on a reward type 0 tip of a normal event; a later type 0 tip only
    /// gets its own window when its goal beats this.
    /// </summary>
    private static int m_last_event_reward_score;
    /// <summary>
    /// Same high mark for theme events, theme type 1.
    /// </summary>
    private static int m_last_theme_event_reward_score;

    /// <summary>
    /// Entries are told apart by m_style: HasTaskTips looks for 0, HasCastleTips for 1.
    /// </summary>
    private static List<TaskDetail> m_task_detail_list; // 任务完成，需要弹窗提示
    /// <summary>
    /// Set true at the start of each task update and cleared by the first window built, so only
    /// that window gets need_delay true.
    /// </summary>
    private static bool m_is_first_task_reward;

    /// <summary>
    /// Read front first by the bounty accessors; while either list holds entries, bounty updates
    /// are handled even without a complete task.
    /// </summary>
    private static List<GoalBrief> m_gb_list;
    private static List<BountyBrief> m_bb_list;

    private static bool m_is_dragon_unlock_init_data; //是否是从login接口来的解锁龙的数据
    /// <summary>
    /// Both dragon unlock flags are set only by TestSetDragonUnlock and cleared by
    /// ResetShowDragonUnlockTipsData.
    /// </summary>
    private static bool m_need_pop_dragon_unlock_tips; //是否需要弹出解锁龙的窗口

    private static int m_last_lord_level; //最后一次升级时的君主等级

    /// <summary>
    /// Dragon level when the last DragonUpgrade window was queued, kept to stop a repeat for the
    /// same level.
    /// </summary>
    private static int m_last_dragon_level;

    /// <summary>
    /// Challenger reward held back while the dragon is fighting; a newer one held the same way
    /// replaces it.
    /// </summary>
    private static RewardShowBrief m_challenger_reward_brief;

    private static bool m_is_newhand_alliance_quit_init_data; //是否是从login接口来的新手任务联盟退出数据
    private static bool m_need_pop_newhand_alliance_quit_tips; //是否需要弹出新手任务联盟退出的窗口

    private static bool m_pop_tips_showing;//提示弹窗是否已弹出

    /// <summary>
    /// Must run before the other members, since the lists they index are created here.
    /// </summary>
    public static void Init()
    {
        m_pop_tips_showing = false;
        //新手任务联盟获取礼物数据
        ResetShowNewhandQuitTipsData();
        //事件奖励
        m_event_reward_tip_list = new List<EventRewardTipDetail>();
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_event_reward_window_update"),
            action_svr_event_reward_window_update);

        //任务
        m_task_detail_list = new List<TaskDetail>();
        //任务完成提示
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_task_update"),
            action_handle_task_reward_complete);

        //悬赏
        m_gb_list = new List<GoalBrief>();
        m_bb_list = new List<BountyBrief>();
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_bounty_update"),
            action_handle_bounty_reward_complete);

        //解锁飞龙
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_login_update"),
            action_newhand_alliance_quit_update);
        // Shares action_svr_login_update with the newhand handler above: that one only records
        // flags, this one queues or opens DragonPop.
        MsgManager.AddListener(
           MsgHelper.Action("data", "action_svr_login_update"),
           action_dragon_unlock_update);
        // Four handlers share action_svr_reward_window_new_update; three scan the
        // svr_reward_window_new table by get_type, while the challenger one asks RewardShowModel.
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_reward_window_new_update"),
            action_dragon_challenger_update);
        // 装备打造完成
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_reward_window_new_update"),
            action_equipment_finish_update);
        // 装备销毁
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_reward_window_new_update"),
            action_equipment_destroy_update);

        //君主升级
        m_last_lord_level = 0;
        // The level trackers start at 0, so the first update that finds a level-up possible queues
        // a window.
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_player_update"),
            action_lord_level_update);

        //龙升级
        m_last_dragon_level = 0;
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_player_update"),
            action_dragon_level_update);

        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_client_show_flag_update"),
            action_handle_been_removed);

        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_reward_window_new_update"),
            action_svr_unlock_lord_image_update);

        // 被踢回旧服
        MsgManager.AddListener(
            MsgHelper.Action("data", "svr_return_to_old_svr"),
            action_return_to_new_kindom);

        // 跳转到新坐标
        MsgManager.AddListener(
            MsgHelper.Action("data", "svr_jump_to_new_coord"),
            action_jump_to_new_coord);

        // This one is keyed by Const.ASY_REQ_PREFIX plus a Shop action rather than a data action.
        MsgManager.AddListener(
            Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_item_open_success_callback"),
            action_item_open_success_callback);

        // Each Init call adds another PopTipsHelper to the manager object.
        Manager.GetManagerObj().AddComponent<PopTipsHelper>();
    }

    /// <summary>
    /// For every tip EventModel reports, either queues a fresh window holding just that tip or, for
    /// a repeated reward type 0 tip that reaches no higher goal, reuses the window already queued
    /// for the same plugin; the can-pop check is then reset on the chosen item and it is passed to
    /// PopWindowModel again.
    /// </summary>
    private static void action_svr_event_reward_window_update(Hashtable hash_param)
    {
        List<EventRewardTipDetail> list = EventModel.GetEventRewardTipList();
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                EventRewardTipDetail detail = list[i];

                // Each tip starts in its own one-element reward_tip_list under the window params.
                List<EventRewardTipDetail> tip_list = new List<EventRewardTipDetail>();
                PopWindowItem window_item = new PopWindowItem();
                Hashtable param = new Hashtable();
                tip_list.Add(detail);
                param.Add("reward_tip_list", tip_list);
                window_item.m_param = param;
                string cur_plugin_name = string.Empty;
                int cur_last_score = 0;
                // Theme type 0 means EventRewardTip at order 12 and type 1 ThemeEventRewardTip at
                // order 11; any other type keeps an empty plugin name and a last score of 0.
                if (detail.m_theme_event_type == 0)
                {
                    window_item.m_display_order = 12;
                    cur_plugin_name = "EventRewardTip";
                    cur_last_score = m_last_event_reward_score;
                }
                else if (detail.m_theme_event_type == 1)
                {
                    cur_plugin_name = "ThemeEventRewardTip";
                    window_item.m_display_order = 11;
                    cur_last_score = m_last_theme_event_reward_score;
                }
                PopWindowItem last_reward_item = PopWindowModel.PopWindowByName(cur_plugin_name);
                // A new window is made when none is queued, when the tip is not reward type 0, or
                // when its goal beats the last score; e.g. last score 50 with a queued window:
                // goal 60 makes a new window, goal 40 reuses the old one.
                if (last_reward_item == null || detail.m_reward_type != 0 || detail.m_reached_goal > cur_last_score)
                {
                    // Only reward type 0 moves the high mark, so goal 60 after 50 sets it to 60.
                    if (detail.m_reward_type == 0)
                    {
                        if (detail.m_theme_event_type == 0)
                        {
                            m_last_event_reward_score = detail.m_reached_goal;
                        }
                        else
                        {
                            m_last_theme_event_reward_score = detail.m_reached_goal;
                        }
                    }
                    window_item.m_plugin_name = cur_plugin_name;

                }
                else
                {
                    // From here on the queued item and its first tip are used, so the checks below
                    // read that tip, not the new one.
                    window_item = last_reward_item;
                    tip_list = last_reward_item.m_param["reward_tip_list"] as List<EventRewardTipDetail>;
                    detail = tip_list[0];
                }

                if (detail.m_reward_type == 1 && detail.m_theme_event_type == 1)
                {
                    BroadcastModel.broatcast_receive = false;
                }
                // Window option 0 uses CanPopEventRewardTip, any other value
                // CanPopEventRewardTipInOption.
                if (detail.m_window_option == 0)
                {
                    window_item.m_can_pop = EventModel.CanPopEventRewardTip;
                }
                else
                {
                    window_item.m_can_pop = EventModel.CanPopEventRewardTipInOption;
                }
                PopWindowModel.AddPopWindowItem(window_item);
            }
        }
    }

    /// <summary>
    /// Status 0 opens the decoration page; status 1 re-sends an open with status 2, the chest id
    /// and the callback, then opens the one-item page; other statuses do nothing. Both known cases
    /// play the chest sound first.
    /// </summary>
    private static void action_item_open_success_callback(Hashtable hash_param)
    {
        // call_back_status must be present as a boxed int; a missing key gives null and the
        // unboxing cast throws.
        int type = (int)hash_param["call_back_status"];

        switch (type)
        {
            case 0:
                MusicManager.Play(Enum_Music.Open_Chest.ToString());
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_decoration_page"), hash_param);
                break;
            case 1:
                MusicManager.Play(Enum_Music.Open_Chest.ToString());
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), new Hashtable { { "chest_id", hash_param["chest_id"] }, { "status", 2 }, { "call_back", hash_param["call_back"] } });
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_oneitem_page"), hash_param);
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// When the last queued tip and the new one are both reward type 0 with the same id, the last
    /// one is taken off, flagged m_has_next and re-added through this method, so a run of same-id
    /// tips is flagged back to its start before the new tip is appended. E.g. [A5] plus B5 gives
    /// [A5 with m_has_next, B5].
    /// </summary>
    public static void AddEventRewardTips(EventRewardTipDetail tip_detail)
    {
        if (m_event_reward_tip_list.Count > 0)
        {
            EventRewardTipDetail last_detail = m_event_reward_tip_list[m_event_reward_tip_list.Count - 1];
            if (last_detail.m_reward_type == 0 && last_detail.m_id == tip_detail.m_id && last_detail.m_reward_type == tip_detail.m_reward_type)
            {
                m_event_reward_tip_list.RemoveAt(m_event_reward_tip_list.Count - 1);
                last_detail.m_has_next = true;
                AddEventRewardTips(last_detail);
            }
        }
        m_event_reward_tip_list.Add(tip_detail);
    }

    /// <summary>
    /// Peeks at the front tip without removing it; an empty queue gives a new, Init-ed detail
    /// instead.
    /// </summary>
    public static EventRewardTipDetail GetTopEventRewardTips()
    {
        EventRewardTipDetail detail = new EventRewardTipDetail();
        detail.Init();
        if (m_event_reward_tip_list.Count > 0)
        {
            detail = m_event_reward_tip_list[0];
        }
        return detail;
    }

    public static bool HasEventRewardTips()
    {
        return m_event_reward_tip_list.Count > 0;
    }

    /// <summary>
    /// Drops the front tip and reports whether there was one.
    /// </summary>
    public static bool RemoveTopEventRewardTips()
    {
        bool ret = false;
        if (m_event_reward_tip_list.Count > 0)
        {
            m_event_reward_tip_list.RemoveAt(0);
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Builds one window per complete task from TaskModel: non-castle styles become TaskEncourage
    /// at order 1 but are skipped while the city age is changing, style 1 always becomes
    /// CastleReward at order 3. Only the first window built in the call gets need_delay true. E.g.
    /// styles 0, 1, 0 give TaskEncourage(true), CastleReward(false), TaskEncourage(false); during
    /// an age change only CastleReward(true) is queued.
    /// </summary>
    private static void action_handle_task_reward_complete(Hashtable hash_param)
    {
        m_is_first_task_reward = true;
        List<TaskDetail> list = TaskModel.GetCompleteTask();
        foreach (TaskDetail detail in list)
        {
            if (detail.m_style != 1)
            {
                if (!CityModel.IsAgeChanging())
                {
                    PopWindowItem window_item = new PopWindowItem();
                    Hashtable param = new Hashtable();
                    param.Add("task_detail", detail);
                    param.Add("need_delay", m_is_first_task_reward);
                    window_item.m_param = param;
                    m_is_first_task_reward = false;
                    window_item.m_plugin_name = "TaskEncourage";
                    window_item.m_display_order = 1;
                    window_item.m_can_pop = MdUtil.CanPopWindow;
                    PopWindowModel.AddPopWindowItem(window_item);
                }
            }
            else
            {
                PopWindowItem window_item = new PopWindowItem();
                Hashtable param = new Hashtable();
                param.Add("task_detail", detail);
                param.Add("need_delay", m_is_first_task_reward);
                window_item.m_param = param;
                m_is_first_task_reward = false;
                window_item.m_plugin_name = "CastleReward";
                window_item.m_display_order = 3;
                window_item.m_can_pop = MdUtil.CanPopWindow;
                PopWindowModel.AddPopWindowItem(window_item);
            }
        }

        // During an age change non-castle entries are dropped from m_task_detail_list as well,
        // walking backwards so each RemoveAt leaves the indexes still to visit unchanged.
        if (CityModel.IsAgeChanging())
        {
            for (int i = m_task_detail_list.Count - 1; i >= 0; --i)
            {
                if (m_task_detail_list[i].m_style != 1)
                {
                    m_task_detail_list.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// After an update that built no window this stays true until RemoveTopTaskDetail or the next
    /// built window clears it.
    /// </summary>
    public static bool IsFirstTaskReward()
    {
        return m_is_first_task_reward;
    }

    /// <summary>
    /// Returns the first entry with the given style; m_id -1 on the returned new detail marks none
    /// found.
    /// </summary>
    public static TaskDetail GetTopTaskDetail(int task_type)
    {
        TaskDetail detail = new TaskDetail();
        detail.m_id = -1;
        for (int i = 0; i < m_task_detail_list.Count; i++)
        {
            if (m_task_detail_list[i].m_style == task_type)
            {
                return m_task_detail_list[i];
            }
        }
        return detail;
    }

    public static void RemoveTopTaskDetail(int task_type)
    {
        for (int i = 0; i < m_task_detail_list.Count; i++)
        {
            if (m_task_detail_list[i].m_style == task_type)
            {
                m_task_detail_list.RemoveAt(i);
                // Any removal also ends the first-reward state.
                m_is_first_task_reward = false;
            }
        }
    }

    /// <summary>
    /// Only style 0 counts; styles other than 0 and 1 match neither this nor HasCastleTips.
    /// </summary>
    public static bool HasTaskTips()
    {
        bool ret = false;
        foreach (TaskDetail detail in m_task_detail_list)
        {
            if (detail.m_style == 0)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    public static bool HasCastleTips()
    {
        bool ret = false;
        foreach (TaskDetail detail in m_task_detail_list)
        {
            if (detail.m_style == 1)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    public static void ClearTaskList()
    {
        m_task_detail_list.Clear();
    }

    /// <summary>
    /// Runs when BountyModel has a complete task or either local list is non-empty. Each goal brief
    /// from BountyModel becomes a BountyReward page 0 window at order 7 + i with is_last on the
    /// final one; each bounty brief becomes a page 1 window at order 6. E.g. three goals give
    /// orders 7, 8 and 9, is_last only on the third. All use MdUtil.IsOnlyMainSceneOpen as the
    /// can-pop check.
    /// </summary>
    private static void action_handle_bounty_reward_complete(Hashtable hash_param)
    {
        if (BountyModel.HasCompleteTask() || m_gb_list.Count > 0 || m_bb_list.Count > 0)
        {
            List<GoalBrief> goal_list = BountyModel.GetPopGoalBriefList();
            List<BountyBrief> bb_list = BountyModel.GetPopBountyBriefList();
            int i = 0;
            for (i = 0; i < goal_list.Count; i++)
            {
                PopWindowItem window_item = new PopWindowItem();
                Hashtable param = new Hashtable();
                param.Add("page_state", 0);
                param.Add("goal_brief", goal_list[i]);
                param.Add("is_last", i == goal_list.Count - 1);
                window_item.m_param = param;
                window_item.m_plugin_name = "BountyReward";
                window_item.m_display_order = 7 + i;
                window_item.m_can_pop = MdUtil.IsOnlyMainSceneOpen;
                PopWindowModel.AddPopWindowItem(window_item);
            }

            foreach (BountyBrief bb in bb_list)
            {
                PopWindowItem window_item = new PopWindowItem();
                Hashtable param = new Hashtable();
                param.Add("page_state", 1);
                param.Add("bounty_brief", bb);
                window_item.m_param = param;
                window_item.m_plugin_name = "BountyReward";
                window_item.m_display_order = 6;
                window_item.m_can_pop = MdUtil.IsOnlyMainSceneOpen;
                PopWindowModel.AddPopWindowItem(window_item);
            }
        }
    }

    /// <summary>
    /// Front goal brief, or a new one with m_id -1 when the list is empty.
    /// </summary>
    public static GoalBrief GetTopBountyGoalBrief()
    {
        GoalBrief gb;
        gb = new GoalBrief();
        gb.m_id = -1;

        if (m_gb_list.Count > 0)
        {
            gb = m_gb_list[0];
        }

        return gb;
    }

    public static void RemoveTopBountyGoalBrief()
    {
        if (m_gb_list.Count > 0)
        {
            m_gb_list.RemoveAt(0);
        }
    }

    public static bool HasBountyGoalBriefTips()
    {
        return m_gb_list.Count > 0;
    }

    /// <summary>
    /// True for one remaining brief and also for none.
    /// </summary>
    public static bool IsLastBountyGoalBriefTips()
    {
        return m_gb_list.Count <= 1;
    }

    /// <summary>
    /// An empty list gives a new BountyBrief with no marker set.
    /// </summary>
    public static BountyBrief GetTopBountyBrief()
    {
        BountyBrief bb;
        bb = new BountyBrief();

        if (m_bb_list.Count > 0)
        {
            bb = m_bb_list[0];
        }

        return bb;
    }

    public static void RemoveTopBountyBrief()
    {
        if (m_bb_list.Count > 0)
        {
            m_bb_list.RemoveAt(0);
        }
    }

    public static bool HasBountyBriefTips()
    {
        return m_bb_list.Count > 0;
    }

    /// <summary>
    /// Acts only when UserData asks for the unlock tip. Login data queues DragonPop at order 4 with
    /// is_unlock true and no can-pop check; anything else broadcasts DragonPop's open action at
    /// once.
    /// </summary>
    private static void action_dragon_unlock_update(Hashtable hash_param)
    {
        if (UserData.NeedShowDragonUnlockTip())
        {
            // A missing svr_login entry reads as null, which counts as non-login data.
            NetParam net_param = (NetParam)hash_param["svr_login"];
            bool is_login_data = false;
            if (net_param != null)
            {
                is_login_data = (net_param.m_is_login == 1);
            }

            if (is_login_data)
            {
                PopWindowItem popWindowItem = new PopWindowItem();
                popWindowItem.m_plugin_name = "DragonPop";
                Hashtable param = new Hashtable();
                param.Add("is_unlock", true);
                popWindowItem.m_param = param;
                popWindowItem.m_display_order = 4;
                PopWindowModel.AddPopWindowItem(popWindowItem);
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("DragonPop", "action_open"), null);
            }
        }
    }

    public static void TestSetDragonUnlock(bool is_login, bool dragon_unlock)
    {
        m_need_pop_dragon_unlock_tips = dragon_unlock;
        m_is_dragon_unlock_init_data = is_login;
    }

    /// <summary>
    /// True only when both flags are set, unlike the newhand check, which wants the data not to
    /// come from login.
    /// </summary>
    public static bool HasDragonUnlockTipsImmediately()
    {
        return m_is_dragon_unlock_init_data && m_need_pop_dragon_unlock_tips;
    }

    public static bool HasDragonUnlockTips()
    {
        return m_need_pop_dragon_unlock_tips;
    }

    public static void ResetShowDragonUnlockTipsData()
    {
        m_is_dragon_unlock_init_data = false;
        m_need_pop_dragon_unlock_tips = false;
    }

    /// <summary>
    /// Queues HeroUpgrade at order 2 when a level-up is possible, the level differs from the last
    /// one queued and HeroUpgrade is not already open. E.g. level 10 with a tracker of 0 queues
    /// once and stores 10; a later update still at 10 queues nothing.
    /// </summary>
    private static void action_lord_level_update(Hashtable hash_param)
    {
        //君主升级
        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
        if (PlayerModel.CanLevelUp() &&
            m_last_lord_level != player_detail.m_level &&
                !WindowManager.GetAtive("HeroUpgrade"))
        {
            PopWindowItem window_item = new PopWindowItem();
            window_item.m_param = null;
            window_item.m_plugin_name = "HeroUpgrade";
            window_item.m_display_order = 2;
            window_item.m_can_pop = MdUtil.CanPopWindow;
            PopWindowModel.AddPopWindowItem(window_item);
            m_last_lord_level = player_detail.m_level;
        }
    }

    /// <summary>
    /// Same pattern for the dragon: DragonUpgrade at order 5, gated by CanDragonUpdradePopWindow so
    /// it waits while the dragon fights.
    /// </summary>
    private static void action_dragon_level_update(Hashtable hash_param)
    {
        int dragon_level = DragonModel.GetSelfDragonLevel();
        if (DragonModel.CanLevelUp() &&
            m_last_dragon_level != dragon_level &&
                !WindowManager.GetAtive("DragonUpgrade"))
        {
            PopWindowItem window_item = new PopWindowItem();
            window_item.m_param = null;
            window_item.m_plugin_name = "DragonUpgrade";
            window_item.m_display_order = 5;
            window_item.m_can_pop = CanDragonUpdradePopWindow;
            PopWindowModel.AddPopWindowItem(window_item);
            m_last_dragon_level = dragon_level;
        }
    }

    /// <summary>
    /// General pop check plus no dragon fight in progress.
    /// </summary>
    private static bool CanDragonUpdradePopWindow()
    {
        return MdUtil.CanPopWindow() && !DragonModel.DragonFighting;
    }

    /// <summary>
    /// Returns the held brief, then clears m_is_valid on the field so the held brief counts as
    /// used.
    /// </summary>
    public static RewardShowBrief GetChallengerRewardBrief()
    {
        RewardShowBrief reward_brief = m_challenger_reward_brief;
        m_challenger_reward_brief.m_is_valid = false;
        return reward_brief;
    }

    /// <summary>
    /// Only a valid challenger brief is handled: during a dragon fight it is held for
    /// GetChallengerRewardBrief, otherwise DragonChallengerReward is queued at order 8, gated on no
    /// dragon fight.
    /// </summary>
    private static void action_dragon_challenger_update(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = RewardShowModel.GetRewardShowBriefByType(
            (int)RewardType.chanllenger);
        if (reward_brief.m_is_valid)
        {
            if (DragonModel.DragonFighting)
            {
                m_challenger_reward_brief = reward_brief;
            }
            else
            {
                PopWindowItem window_item = new PopWindowItem();
                Hashtable param = new Hashtable();
                param.Add("reward_brief", reward_brief);
                window_item.m_param = param;
                window_item.m_plugin_name = "DragonChallengerReward";
                window_item.m_display_order = 8;
                window_item.m_can_pop = CanPopDragonChallengerReward;
                PopWindowModel.AddPopWindowItem(window_item);
            }
        }
    }

    public static bool CanPopDragonChallengerReward()
    {
        return !DragonModel.DragonFighting;
    }

    /// <summary>
    /// Queues a RewardShow window at order 9 for every row of get_type 2 and type 3 in
    /// svr_reward_window_new, gated by CanPopComposeWindow.
    /// </summary>
    private static void action_equipment_finish_update(Hashtable param)
    {
        DataTable data_table = DataManager.GetTable("svr_reward_window_new");
        if (data_table.m_data.list_count != 0)
        {
            for (int i = 0, i_max = data_table.m_data.list_count; i < i_max; i++)
            {
                JSONObject data_json = data_table.m_data[i];
                if (data_json["get_type"].n1 == 2 &&
                    data_json["type"].n1 == 3)
                {
                    PopWindowItem window_item = new PopWindowItem();
                    window_item.m_plugin_name = "RewardShow";
                    Hashtable param_show = new Hashtable();
                    RewardShowBrief reward_brief = RewardShowModel.ParseRewardShowBrief(data_json);
                    param_show.Add("reward_brief", reward_brief);
                    window_item.m_param = param_show;
                    window_item.m_display_order = 9;
                    window_item.m_can_pop = CanPopComposeWindow;
                    PopWindowModel.AddPopWindowItem(window_item);
                }
            }
        }
    }

    /// <summary>
    /// Matches every get_type 3 row whatever its type and queues RewardShow at order 9 without a
    /// can-pop check.
    /// </summary>
    private static void action_equipment_destroy_update(Hashtable param)
    {
        DataTable data_table = DataManager.GetTable("svr_reward_window_new");
        if (data_table.m_data.list_count != 0)
        {
            for (int i = 0, i_max = data_table.m_data.list_count; i < i_max; i++)
            {
                JSONObject data_json = data_table.m_data[i];
                if (data_json["get_type"].n1 == 3)
                {
                    PopWindowItem window_item = new PopWindowItem();
                    window_item.m_plugin_name = "RewardShow";
                    Hashtable param_show = new Hashtable();
                    RewardShowBrief reward_brief = RewardShowModel.ParseRewardShowBrief(data_json);
                    param_show.Add("reward_brief", reward_brief);
                    window_item.m_param = param_show;
                    window_item.m_display_order = 9;
                    PopWindowModel.AddPopWindowItem(window_item);
                }
            }
        }
    }

    /// <summary>
    /// Shown only when UserData reports a removal and no guide is running.
    /// </summary>
    private static void action_handle_been_removed(Hashtable hash_param)
    {
        if (UserData.HasBeenRemoved() && !GuideModel.IsGuideing())
        {
            PopWindowItem window_item = new PopWindowItem();
            window_item.m_param = new Hashtable();

            int removed_status = UserData.HasBeenRemovedStatus();
            // Statuses 1, 2 and 3 pick their own labels; any other status falls back to status 1's
            // label.
            switch (removed_status)
            {
                case 1:
                    window_item.m_param.Add("content", DocmData.GetLabel(33128));
                    break;
                case 2:
                    window_item.m_param.Add("content", DocmData.GetLabel(33217));
                    break;
                case 3:
                    window_item.m_param.Add("content", DocmData.GetLabel(33227));
                    break;
                default:
                    window_item.m_param.Add("content", DocmData.GetLabel(33128));
                    break;
            }

            // Status 1 (BACK_OLD_REASON) makes OK send svr_return_to_old_svr, every other status
            // svr_jump_to_new_coord; Init listens for both.
            if (removed_status != (int)Enum_Hide_Reward_Status.BACK_OLD_REASON)
            {
                window_item.m_param.Add("ok_callback",
                MsgHelper.Action("data",
                    "svr_jump_to_new_coord"));
            }
            else
            {
                window_item.m_param.Add("ok_callback",
                MsgHelper.Action("data",
                    "svr_return_to_old_svr"));
            }

            // Gated by CanBeenRemovedPopWindow, so it waits until login is over and Edit is
            // closed.
            window_item.m_plugin_name = "Error";
            window_item.m_display_order = 0;
            window_item.m_can_pop = CanBeenRemovedPopWindow;
            PopWindowModel.AddPopWindowItem(window_item);
        }
    }

    /// <summary>
    /// For each get_type 1 row whose info carries lord_image, queues OpenItem at order 13 with
    /// status 4, the lord image id as chest_id and its chest reward brief; no can-pop check is set.
    /// </summary>
    private static void action_svr_unlock_lord_image_update(Hashtable hash_param)
    {
        DataTable data_table = DataManager.GetTable("svr_reward_window_new");
        if (data_table.m_data.list_count != 0)
        {
            for (int i = 0, i_max = data_table.m_data.list_count; i < i_max; i++)
            {
                JSONObject data_json = data_table.m_data[i];
                if (data_json["get_type"].n1 == 1 &&
                    data_json["info"].HasField("lord_image"))
                {
                    PopWindowItem window_item = new PopWindowItem();
                    window_item.m_plugin_name = "OpenItem";
                    Hashtable param = new Hashtable();
                    RewardShowBrief reward_brief = RewardShowModel.GetOpenChestRewardBrief(data_json["info"]["lord_image"]["id"].n1);
                    param.Add("chest_id", data_json["info"]["lord_image"]["id"].n1);
                    param.Add("status", 4);
                    param.Add("reward_brief", reward_brief);
                    window_item.m_param = param;
                    window_item.m_display_order = 13;
                    PopWindowModel.AddPopWindowItem(window_item);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes map, city, chat and event data through broadcasts, and ends with
    /// svr_jump_to_new_coord, which Init routes to action_jump_to_new_coord.
    /// </summary>
    private static void action_return_to_new_kindom(Hashtable hash_param)
    {
        MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        MsgManager.Broadcast(
            MsgHelper.Action("data",
            "city_moved"), new Hashtable());
        MsgManager.Broadcast(
            MsgHelper.Action("data",
            "action_chat_update"));
        MsgManager.Broadcast(
            MsgHelper.Action("data",
            "action_event_update"));

        // 回旧服，显示 任何服的"原野"
        MsgManager.Broadcast(
            MsgHelper.Action("data",
            "svr_jump_to_new_coord"), new Hashtable());
    }

    /// <summary>
    /// Moves the view to the player's own city: the city id is turned into a coordinate on the
    /// current server.
    /// </summary>
    private static void action_jump_to_new_coord(Hashtable hash_param)
    {
        // 跳转到新坐标
        int server_id = UserData.GetServerId();
        Coord coord = Util.IntToCoord(UserData.GetCityId());

        MdUtil.CloseAllWindow();
        MdUtil.SwitchToWorldMap(
            server_id, coord.m_x, coord.m_y, true, false);
    }

    /// <summary>
    /// Removal notice waits for login to finish and for no Edit window.
    /// </summary>
    static private bool CanBeenRemovedPopWindow()
    {
        return DataManager.LoginOver && !WindowManager.GetAtive("Edit");
    }

    /// <summary>
    /// Mask always blocks; otherwise allowed on FreeMap with only the main scene open, with a
    /// forge-type window open, or in DragonScene.
    /// </summary>
    public static bool CanPopComposeWindow()
    {
        if (WindowManager.GetAtive("Mask"))
        {
            return false;
        }

        if (((SceneManager.GetCurScene() == "FreeMap" &&
                WindowManager.IsOnlyMainSceneOpen()) ||
            WindowManager.IsForgeTypeWindowOpen() ||
                SceneManager.GetCurScene() == "DragonScene"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the need flag and records whether the data came from login; a later non-login update
    /// overwrites that record.
    /// </summary>
    private static void action_newhand_alliance_quit_update(Hashtable hash_param)
    {
        if (UserData.NeedShowNewhandAllianceQuitTip())
        {
            m_need_pop_newhand_alliance_quit_tips = true;

            NetParam net_param = (NetParam)hash_param["svr_login"];
            bool is_login_data = false;
            if (net_param != null)
            {
                is_login_data = (net_param.m_is_login == 1);
            }

            m_is_newhand_alliance_quit_init_data = is_login_data;
        }
    }

    /// <summary>
    /// True only for non-login data. E.g. after a login update this is false while
    /// HasNewhandAllianceQuitTipsWithClick is true; a later non-login update makes both true.
    /// </summary>
    public static bool HasNewhandAllianceQuitTipsImmediately()
    {
        return !m_is_newhand_alliance_quit_init_data && m_need_pop_newhand_alliance_quit_tips;
    }

    public static bool HasNewhandAllianceQuitTipsWithClick()
    {
        return m_need_pop_newhand_alliance_quit_tips;
    }

    /// <summary>
    /// Init calls this, so both newhand flags start false.
    /// </summary>
    public static void ResetShowNewhandQuitTipsData()
    {
        m_is_newhand_alliance_quit_init_data = false;
        m_need_pop_newhand_alliance_quit_tips = false;
    }

    /// <summary>
    /// Plain flag; Init sets it false and callers set it.
    /// </summary>
    public static bool PopTipsShowing
    {
        get
        {
            return m_pop_tips_showing;
        }
        set
        {
            m_pop_tips_showing = value;
        }
    }
}
