/*
 * Keeps the client's periodic polling in step with the data the server sends back. Init registers
 * handlers on MsgManager. Each data handler reads the freshly stored model state, finds the
 * earliest moment something will change, and schedules one timer for its request type through
 * SetNearestTimer. When a timer fires, CheckCanRequest gates it; the matching Refresh method then
 * re-arms itself at the full interval with ForceSetTimer and sends the request, and the response
 * handler may pull the timer earlier. Static fields cache the last-seen age, alliance id, score,
 * titles and KvK status, so handlers react only to changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class DataRefreshCtl
{
    /// <summary>
    /// Round-trip time, in seconds, below which a response header's timestamp is trusted to resync
    /// game time; slower responses are skipped because their timestamp is older by the time it
    /// arrives.
    /// </summary>
    const float s_sync_time = 1.5f;
    /// <summary>
    /// Last force value reported to Game Center. Init resets it to 0, so the first nonzero force
    /// after Init is always reported.
    /// </summary>
    static long s_score = 0;
    /// <summary>
    /// Snapshot of title ownership. A full title update replaces it and incremental updates patch
    /// it in place in UpdateBlock.
    /// </summary>
    static List<Title> m_title_list;
    /// <summary>
    /// Set after the IAP promotion popup has been broadcast, so the popup opens at most once
    /// between Init calls.
    /// </summary>
    public static bool m_has_iap_poped = false;
    static Dictionary<int, Callback<Hashtable >> m_check_time_table;
    /// <summary>
    /// True while the age-change warning has already been shown for the current change. It is
    /// cleared as soon as CityModel stops reporting a change, so the next change warns again.
    /// </summary>
    static bool m_is_changing = false;
    /// <summary>
    /// Init does not reset this field, so it starts false and keeps its value across Init calls.
    /// </summary>
    static bool m_last_kvk_status;
    /// <summary>
    /// -1 means no age has been seen yet, which keeps the first login update from playing the age
    /// effect.
    /// </summary>
    static int m_last_age = -1;
    /// <summary>
    /// Alliance id last seen in the player JSON. -1 means not yet seen, so the first mail update
    /// only records the id.
    /// </summary>
    public static int m_cache_aid = -1;
    /// <summary>
    /// Seconds to wait before retrying a failed request of a polled type.
    /// </summary>
    public static int m_err_interval = 4;

    /// <summary>
    /// Several messages share a handler: the four event-list updates all go to action_event_update,
    /// and load_over, world map open and city moves all request title info. The KvK event list
    /// message has two handlers, action_event_update and action_kvk_event_refresh.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener("system:action_res_header_update", action_res_header_update);
        MsgManager.AddListener("data:action_svr_login_update", action_svr_login_update);
        MsgManager.AddListener("data:action_svr_action_list_update", action_svr_action_list_update);
        MsgManager.AddListener("data:action_svr_p_action_list_update", action_svr_p_action_list_update);
        MsgManager.AddListener("data:action_svr_map_update", action_svr_map_update);
        MsgManager.AddListener("data:action_svr_map_inc_update", action_svr_map_inc_update);
        MsgManager.AddListener("data:action_svr_list_update", action_svr_list_update);
        MsgManager.AddListener(MsgHelper.Action("system", "action_request_err"), action_request_err);
        MsgManager.AddListener("data:action_op_iap_promote_update", action_iap_promote_update);
        MsgManager.AddListener("data:action_svr_chat_update", action_chat_update);
        MsgManager.AddListener("data:action_svr_event_list_update", action_event_update);
        MsgManager.AddListener("data:action_svr_theme_event_list_update", action_event_update);
        MsgManager.AddListener("data:action_svr_theme_al_event_list_update", action_event_update);
        MsgManager.AddListener("data:action_svr_kvk_event_list_update", action_event_update);
        MsgManager.AddListener("data:svr_chat_change", action_chat_change_update);
        MsgManager.AddListener("data:action_svr_reward_window_new_update", action_svr_reward_window_new_update);
        MsgManager.AddListener(MsgHelper.Action("AssetUpdateManager", "action_send_net_log"), action_send_net_log);
        MsgManager.AddListener(MsgHelper.Action("data", "action_op_md5_update"), action_op_md5_update);
        MsgManager.AddListener("data:action_svr_broadcast_new_update", action_svr_broadcast_update);
        MsgManager.AddListener("data:action_svr_player_update", action_mail_update);
        MsgManager.AddListener("data:action_doc_language_update", action_language_update);
        MsgManager.AddListener(MsgHelper.Action("socket", "action_data_updated"), action_socket_data_updated);
        MsgManager.AddListener(MsgHelper.Action("socket", "action_data_need_refresh"), action_refresh);
        MsgManager.AddListener(MsgHelper.Action("system", "load_over"), action_get_title_info);
        MsgManager.AddListener("data:action_svr_all_title_info_update", action_title_new_update);
        MsgManager.AddListener(MsgHelper.Action("WorldMap", "action_open"), action_get_title_info);
        MsgManager.AddListener(MsgHelper.Action("data", "city_moved"), action_get_title_info);
        MsgManager.AddListener("data:action_svr_all_title_info_inc_update", action_title_inc_update);
        MsgManager.AddListener("data:action_svr_throne_detail_info_update", action_svr_throne_detail_info_update);
        MsgManager.AddListener(MsgHelper.Action("data", "action_event_update"), action_refresh_event);
        MsgManager.AddListener("data:action_svr_kvk_event_list_update", action_kvk_event_refresh);
        // The cached state is reset only after the listeners are in place; m_last_kvk_status is
        // left unchanged.
        m_last_age = -1;
        s_score = 0;
        m_is_changing = false;
        m_cache_aid = -1;
        m_title_list = new List<Title>();
        m_has_iap_poped = false;
    }

    static void action_request_err(Hashtable map)
    {
        //处理服务器的返回最优先
        NetParam param = (NetParam)map["net_param"];
        int err_code = param.m_err_code;
        // Errors in the 50000 to 59999 range do not retry. They open the error dialog, and its OK
        // button sends the Error reload action.
        if (err_code >= 50000 && err_code < 60000)
        {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("content", DocmData.GetErrorDesc(err_code));
            hash_param.Add("ok_callback", MsgHelper.Action("Error", "action_err_reload"));
            MsgManager.Broadcast(MsgHelper.Action("Error", ("action_open")), hash_param);

        }
        else
        {
            if (param != null)
            {
                int type = param.m_request_type;
                switch (type)
                {
                    case (int)RequestType.base_data:
                        // Retries go through SetNearestTimer, so an already pending earlier timer
                        // of the same type wins. Example: with GameTime 1000 the retry is set for
                        // 1004, unless a timer at 1004 or earlier already exists.
                        SetNearestTimer((int)RequestType.base_data, TimerManager.GameTime() + m_err_interval, RefreshBase, null, CheckCanRequest);
                        break;
                    case (int)RequestType.maintain:
                        SetNearestTimer((int)RequestType.maintain, TimerManager.GameTime() + m_err_interval, RefreshUpdate, null, CheckCanRequest);
                        break;
                    case (int)RequestType.iap_promote:
                        SetNearestTimer((int)RequestType.iap_promote, TimerManager.GameTime() + m_err_interval, RefreshIapPromote, null, CheckCanRequest);
                        break;
                    case (int)RequestType.chat:
                        SetNearestTimer((int)RequestType.chat, TimerManager.GameTime() + m_err_interval, RefreshChat, null, CheckCanRequest);
                        break;
                    case (int)RequestType.event_update:
                        SetNearestTimer((int)RequestType.event_update, TimerManager.GameTime() + m_err_interval, RefreshEvent, null, CheckCanRequest);
                        break;
                    // Failures of this type are not rescheduled.
                    case (int)RequestType.get_meta_md5:
                        break;
                    case (int)RequestType.md5:
                        // Only asynchronous md5 requests are retried. The whole error map is
                        // passed as the timer parameter so RetryRequestGetData can resend the same
                        // NetParam, and this retry has no CheckCanRequest gate.
                        if (!param.m_sync)
                        {
                            SetNearestTimer((int)RequestType.md5, TimerManager.GameTime() + m_err_interval,RetryRequestGetData, map);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs on load finish, world map open and city moves. The request is tagged RequestType.none,
    /// so it is tied to none of the refresh timers.
    /// </summary>
    static void action_get_title_info(Hashtable map)
    {
        MdNetParam request_param = new MdNetParam(Const.s_server_url, "get_all_title_info", (int)RequestType.none, false, false, false, false, false);
        NetProtocol.AsyncRequest(request_param);
    }
    /// <summary>
    /// For a base_data response, replays the login handler and then the action list handler on the
    /// same map.
    /// </summary>
    static void action_request_suc(Hashtable map)
    {
        NetParam param = (NetParam)map["net_param"];
        if (param != null)
        {
            int type = param.m_request_type;
            switch (type)
            {
                case (int)RequestType.base_data:
                    action_svr_login_update(map);
                    action_svr_action_list_update(map);
                    break;
            }
        }
    }

    /// <summary>
    /// Result by maintenance status: normal gives false for every timer; close gives true only for
    /// the maintain timer; any other status gives true once DataManager.LoginOver is set and false
    /// before that.
    /// </summary>
    static bool CheckCanRequest(TimerInfo timerinfo)
    {
        MaintainInfo info = MaintainModel.GetMaintain();
        if (info.m_status == Statu.normal)
        {
            return false;
        }
        if (info.m_status == Statu.close)
        {
            if (timerinfo.m_type == (long)RequestType.maintain)
            {
                return true;
            }
            return false;
        }
        if (!DataManager.LoginOver)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The next poll is armed before the request is sent, so polling continues even if this request
    /// fails or never answers. ForceSetTimer is needed because the fired timer's run time is
    /// already past, and SetNearestTimer refuses any later time.
    /// </summary>
    private static void RefreshBase(Hashtable type)
    {
        ForceSetTimer((int)RequestType.base_data, TimerManager.GameTime() + Const.REQUEST_BASE_INTERVAL, RefreshBase, null, CheckCanRequest);
        MdNetParam request_av = new MdNetParam(Const.s_server_url, "login_get", 0, true);
        NetProtocol.AsyncRequest(request_av);
    }
    /// <summary>
    /// Polls the static server's update endpoint on the maintain timer, re-armed at
    /// REQUEST_UPDATE_INTERVAL before sending.
    /// </summary>
    private static void RefreshUpdate(Hashtable type)
    {
        ForceSetTimer((int)RequestType.maintain, TimerManager.GameTime() + Const.REQUEST_UPDATE_INTERVAL, RefreshUpdate, null, CheckCanRequest);
        MdNetParam request_av = new MdNetParam(Const.s_static_url, "update", (int)RequestType.maintain, true);
        NetProtocol.AsyncRequest(request_av);
    }
    /// <summary>
    /// The request object comes from IapPromoteModel. Its response reaches
    /// action_iap_promote_update, which can pull this timer earlier.
    /// </summary>
    private static void RefreshIapPromote(Hashtable type)
    {
        ForceSetTimer((int)RequestType.iap_promote, TimerManager.GameTime() + Const.REQUEST_IAP_PROMOTE_INTERVAL, RefreshIapPromote, null, CheckCanRequest);
        var request =  IapPromoteModel.RequestIapPromote();
        NetProtocol.AsyncRequest(request);
        
    }
    /// <summary>
    /// Also called directly on a chat channel change. That pushes the chat timer out to
    /// CHAT_MAX_INTERVAL until the response handler pulls it back to ChatModel's interval.
    /// </summary>
    private static void RefreshChat(Hashtable type)
    {
        ForceSetTimer((int)RequestType.chat, TimerManager.GameTime() + Const.CHAT_MAX_INTERVAL, RefreshChat, null, CheckCanRequest);
        MdNetParam request = ChatModel.RequestGetMessage(true);
        NetProtocol.AsyncRequest(request);
    }
    /// <summary>
    /// Same pattern as the other Refresh methods, for the event list, using
    /// REQUEST_EVENT_UPDATE_INTERVAL.
    /// </summary>
    private static void RefreshEvent(Hashtable type)
    {
        ForceSetTimer((int)RequestType.event_update, TimerManager.GameTime() + Const.REQUEST_EVENT_UPDATE_INTERVAL, RefreshEvent, null, CheckCanRequest);
        MdNetParam request = EventModel.RequestAllEventInfo();
        NetProtocol.AsyncRequest(request);
    }

    private static void RefreshMeta(Hashtable type)
    {
    }

    /// <summary>
    /// Sends the same update request as RefreshUpdate, but arms no timer.
    /// </summary>
    private static void RefreshMd5(Hashtable type)
    {
        MdNetParam request_av = new MdNetParam(Const.s_static_url, "update", (int)RequestType.maintain);
        NetProtocol.AsyncRequest(request_av);
    }

    /// <summary>
    /// The first header always sets game time. Later headers set it only when the request's
    /// m_time_cost is under s_sync_time: 0.8 s resyncs, 2.0 s is ignored.
    /// </summary>
    public static void action_res_header_update(Hashtable map)
    {
        DataTable data_table = DataManager.GetTable("res_header");
        if (data_table != null)
        {
            NetParam param = (NetParam)map["net_param"];
            if (!TimerManager.HasInitGameTime)
            {
                TimerManager.SetGameTime(data_table.m_timestamp);
                TimerManager.HasInitGameTime = true;
            }
            else
            {
                if (param.m_time_cost < s_sync_time)
                {
                    TimerManager.SetGameTime(data_table.m_timestamp);
                    // Read back right after setting. A gap of more than one second is logged both
                    // to CBLog and to the Unity console, with the request type and sequence
                    // number.
                    if (Mathf.Abs(data_table.m_timestamp - TimerManager.GameTime()) > 1)
                    {
                        LogManager.CBLog("DataRefreshCtl Time Sync Error! : game - svr = " + (TimerManager.GameTime() - data_table.m_timestamp) + ", request type = " + param.m_request_type + ", seq_num = " + param.m_seq_num, false, false);
                        Debug.LogError("DataRefreshCtl Time Sync Error! : game - svr = " + (TimerManager.GameTime() - data_table.m_timestamp) + ", request type = " + param.m_request_type + ", seq_num = " + param.m_seq_num);
                    }
                }
            }
        }
        else
        {
            Debuger.LogError("[action_res_header_update]: error. header not exist.");
        }
    }
    /// <summary>
    /// Switches UserData to the server and kingdom from the self player detail before any
    /// scheduling. The base timer is then removed, so the new time replaces it even when it is
    /// later than the old one.
    /// </summary>
    public static void action_svr_login_update(Hashtable map)
    {
        PlayerDetail self_detail = PlayerModel.GetSelfPlayerDetail();
        UserData.SwitchServer(self_detail.m_svr_id);
        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
        UserData.SwitchKindom(player_detail.m_kindom_id);
        TimerManager.RemoveTimer((int)RequestType.base_data);
        // The next base poll is the earliest positive time among the base interval and each
        // model's next change; zero or negative means the model has nothing pending. Example: now
        // 1000, interval 60, gem mine ends 1030, jail 0 → 1030.
        long nearest_run_time = TimerManager.GameTime() + Const.REQUEST_BASE_INTERVAL;

        long temp_time = GemMineModel.GetNearestEndTime();
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }

        temp_time = JailModel.GetNearestEndTime();
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = EquipmentModel.GetNearestUpdateTime();
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }

		temp_time = BountyModel.GetNextRefreshTime ();
		if(temp_time > 0 && temp_time < nearest_run_time)
		{
			nearest_run_time = temp_time;
		}

        temp_time = QuestModel.GetTimeQuestRunningEndTime((int)QuestType.daily);
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = QuestModel.GetTimeQuestRunningEndTime((int)QuestType.care_taker);
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = QuestModel.GetTimeQuestRunningEndTime((int)QuestType.heroin);
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = PlayerModel.GetDragonStatusUpdateTime();
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = DragonTrialModel.GetNearestUpdateTime();
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        temp_time = DragonTrialModel.GetRegularGiftData().m_vanish_time;
        if (temp_time > 0 && temp_time < nearest_run_time)
        {
            nearest_run_time = temp_time;
        }
        // Earliest end among running actions. Outside the guide, FORCE_FRESH_ACTION_DELAY_TIME is
        // added so the poll lands after the server has settled the action; during the guide it
        // polls at the exact end.
        List<ActionDetail> current_action_list = ActionModel.GetAllActionDetail();
        if (current_action_list.Count > 0)
        {
            long min_end_time = long.MaxValue;
            for(int i = 0; i < current_action_list.Count; i++)
            {
                var action_detail = current_action_list[i];
                if(action_detail.m_time_end < min_end_time)
                {
                    min_end_time = current_action_list[i].m_time_end;
                }
            }
            if (min_end_time != long.MaxValue&&!GuideModel.IsGuideing())
            {
                min_end_time += Const.FORCE_FRESH_ACTION_DELAY_TIME;
            }
            if(min_end_time < nearest_run_time)
            {
                nearest_run_time = min_end_time;
            }
        }
        SetNearestTimer((int)RequestType.base_data, nearest_run_time, RefreshBase, null, CheckCanRequest);
        // Shows the age-change warning once per change. The text stays empty if either the current
        // age or the next age is missing from doc data, and the warning's callback sends FreeMap's
        // age-change action.
        if (CityModel.IsAgeChanging())
        {
            if (!m_is_changing)
            {
                m_is_changing = true;
                Hashtable action_param = new Hashtable();
                int age = PlayerModel.Age();
                string text = string.Empty;
                DocmBaseData.Age first_age = new DocmBaseData.Age();
                DocmBaseData.Age second_age = new DocmBaseData.Age();
                if (DocmData.TryAgeById(age,ref first_age) && DocmData.TryAgeById(age + 1, ref second_age))
                {
                    text = DocmData.GetErrorDesc(10136, first_age.name + "&" + second_age.name);
                }
                action_param.Add("layer", true);
                action_param.Add("text", text);
                action_param.Add("call_back", MsgHelper.Action("FreeMap", "action_age_change"));
                MsgManager.Broadcast(MsgHelper.Action("GuideWarning", "action_open"), action_param);
            }
        } else
        {
            m_is_changing = false;
        }

        // Compares with the age from the previous login update, refreshes cached building
        // resources and plays the age effect when it changed.
        if (m_last_age != -1 && m_last_age != PlayerModel.Age())
        {
            BuildingModel.UpdateCacheBuildingRes();
            MsgManager.Broadcast(MsgHelper.Action("Effect", "action_age_effect"), new Hashtable());
        }
        m_last_age = PlayerModel.Age();

        // Reports to Game Center only when force differs from the last reported value.
        if (Const.WITH_GAME_CENTER)
        {
            long score = PlayerModel.GetSelfPlayerDetail().m_force;
            if (score != s_score)
            {
                s_score = score;
                CGameCenter.ReportScore(score);
            }
        }
        ResourceModel.s_last_resource_refresh_time = TimerManager.GameTime();//该时间戳更新资源（原表同步设置该值）//

    }
    /// <summary>
    /// Only the attack warning needs refreshing for this list.
    /// </summary>
    public static void action_svr_p_action_list_update(Hashtable map)
    {
        MsgManager.Broadcast("system:action_attack_warning_update", null);
    }
    /// <summary>
    /// The current list is read first, the map action and attack warning broadcasts go out, and
    /// then CheckActionChanged runs on that list.
    /// </summary>
    public static void action_svr_action_list_update(Hashtable map)
    {
        List<ActionDetail> current_action_list = ActionModel.GetAllActionDetail();
        MsgManager.Broadcast("data:action_svr_map_action_update", new Hashtable());
        MsgManager.Broadcast("system:action_attack_warning_update", null);
        ActionModel.CheckActionChanged(current_action_list);
    }

    /// <summary>
    /// Can only move a type's timer earlier. A missing timer starts at long.MaxValue, so any time
    /// is accepted. Example: pending 1100, new 1050 → 1050; new 1200 → returns early, keeping the
    /// pending callback and checker. m_param is overwritten only when a non-null param is given.
    /// </summary>
    public static void SetNearestTimer(int type, long sync_time, Callback<Hashtable> callback, Hashtable param = null, Callback2<bool, TimerInfo> check_can_request = null)
    {
        TimerInfo temp_timer = TimerManager.GetTimer(type);
        if (temp_timer == null)
        {
            temp_timer = new TimerInfo(long.MaxValue, null);
        }
        if (sync_time > temp_timer.m_run_time)
        {
            return;
        }
        temp_timer.m_run_time = sync_time;
        temp_timer.m_type = type;
        temp_timer.m_call_back = callback;
        temp_timer.m_check_can_request = check_can_request;
        if (param != null)
        {
            temp_timer.m_param = param;
        }

        TimerManager.AddTimer(temp_timer);
    }
    /// <summary>
    /// Same as SetNearestTimer but overwrites the run time unconditionally, which lets a fired
    /// timer be pushed into the future.
    /// </summary>
    private static void ForceSetTimer(int type, long sync_time, Callback<Hashtable> callback, Hashtable param = null, Callback2<bool, TimerInfo> check_can_request = null)
    {
        TimerInfo temp_timer = TimerManager.GetTimer(type);
        if (temp_timer == null)
        {
            temp_timer = new TimerInfo(long.MaxValue, null);
        }
        temp_timer.m_run_time = sync_time;
        temp_timer.m_type = type;
        temp_timer.m_call_back = callback;
        temp_timer.m_check_can_request = check_can_request;
        if (param != null)
        {
            temp_timer.m_param = param;
        }

        TimerManager.AddTimer(temp_timer);
    }

    /// <summary>
    /// A full map load needs the NetParam stored under "svr_map" in the message as well as the
    /// table data. It then sends tip, action and load-done updates in that order.
    /// </summary>
    static void action_svr_map_update(Hashtable map)
    {
        DataTable data_table = DataManager.GetTable("svr_map");

        if (data_table != null)
        {
            if (map.ContainsKey("svr_map"))
            {
                NetParam param = (NetParam)map["svr_map"];
                MapModel.Save(param, data_table.m_data);
                MsgManager.Broadcast("data:action_svr_map_tip_update", new Hashtable());
                MsgManager.Broadcast("data:action_svr_map_action_update", new Hashtable());
                MsgManager.Broadcast("data:action_svr_map_load_done", new Hashtable());
            }
            else
            {
                Debug.LogError("the svr_map hashtable is null");
            }
        }
        else
        {
            Debug.LogError("the svr_map table is null");
        }
    }

    /// <summary>
    /// The incremental map merges into the existing map without a NetParam and sends the same three
    /// broadcasts as a full load.
    /// </summary>
    static void action_svr_map_inc_update(Hashtable map)
    {
        DataTable data_table = DataManager.GetTable("svr_map_inc");
        if (data_table != null)
        {
            MapModel.Merge(data_table.m_data);
            MsgManager.Broadcast("data:action_svr_map_tip_update", new Hashtable());
            MsgManager.Broadcast("data:action_svr_map_action_update", new Hashtable());
            MsgManager.Broadcast("data:action_svr_map_load_done", new Hashtable());
        }
        else
        {
            Debug.LogError("the svr_map table is null");
        }
    }

    /// <summary>
    /// Saves the server list and then signals that it has loaded.
    /// </summary>
    static void action_svr_list_update(Hashtable map)
    {
        ServerModel.Save();
        MsgManager.Broadcast("data:action_svr_list_load_done", new Hashtable());
    }
    /// <summary>
    /// The next maintain poll is the earliest of the interval and any maintenance begin or end
    /// still in the future. Example: now 1000, interval 300 → 1300; begin 1200 → 1200; end 1500 is
    /// not earlier, so it stays 1200.
    /// </summary>
    static void action_op_maintain_update(Hashtable map)
    {
        long nearest_run_time = TimerManager.GameTime() + Const.REQUEST_UPDATE_INTERVAL;
        MaintainInfo info = MaintainModel.GetMaintain();
        if (TimerManager.GameTime() < info.m_begin_time && nearest_run_time > info.m_begin_time)
        {
            nearest_run_time = info.m_begin_time;
        }
        if (TimerManager.GameTime() < info.m_end_time && nearest_run_time > info.m_end_time)
        {
            nearest_run_time = info.m_end_time;
        }
        SetNearestTimer((int)RequestType.maintain, nearest_run_time, RefreshUpdate, null, CheckCanRequest);
    }

    /// <summary>
    /// Picks the earliest end among available promotions, capped by the interval. With no promotion
    /// it checks again in 2 seconds.
    /// </summary>
    static void action_iap_promote_update(Hashtable map)
    {
         long nearest_run_time = TimerManager.GameTime() + Const.REQUEST_IAP_PROMOTE_INTERVAL;
        if(IapPromoteModel.HasIapPromote())
        {
            Dictionary<int, IapPromoteDetail> iap_promote_id_table = IapPromoteModel.GetAllIapPromoteDetail();
            var itr =iap_promote_id_table.GetEnumerator();
            while (itr.MoveNext())
            {
                if(itr.Current.Value.m_is_available)
                {
                    if(itr.Current.Value.m_end_time < nearest_run_time)
                    {
                        nearest_run_time = itr.Current.Value.m_end_time;
                    }
                }
            }
            // Download checking runs on every update, while the popup opens only the first time
            // promotions exist.
            IapPromoteModel.CheckIapHasDownload();
            if(!m_has_iap_poped)
            {
                MsgManager.Broadcast("iap:action_iap_promote_open", new Hashtable());
                m_has_iap_poped = true;
            }
            
        }
        else
        {
            nearest_run_time = TimerManager.GameTime() + 2;
        }
        SetNearestTimer((int)RequestType.iap_promote, nearest_run_time, RefreshIapPromote, null, CheckCanRequest);
    }

    /// <summary>
    /// The next chat poll uses ChatModel's interval, which replaces the longer one set in
    /// RefreshChat if it is earlier.
    /// </summary>
    static void action_chat_update(Hashtable map)
    {
        ChatModel.UpdateChats();
        long nearest_run_time = TimerManager.GameTime() + ChatModel.GetIntervalTime();
        SetNearestTimer((int)RequestType.chat, nearest_run_time, RefreshChat, null, CheckCanRequest);
        MsgManager.Broadcast("data:action_chat_main_update", new Hashtable());
        
        // While the chat status is false, a response sets it and sends one extra fetch with
        // RequestGetMessage(false); later responses skip this until the status is cleared.
        if (!ChatModel.GetChatStatus())
        {
            ChatModel.SetChatStatus(true);
            MdNetParam request = ChatModel.RequestGetMessage(false);
            NetProtocol.AsyncRequest(request);
        }
    }
    static void action_chat_change_update(Hashtable map)
    {
        RefreshChat(null);
    }
    /// <summary>
    /// Skips INVALID_ID entries. For events not yet started the start time counts; for all others
    /// the end time counts. The timer goes to the earliest of these, the interval and each
    /// displayed theme event's nearest time.
    /// </summary>
    static void action_event_update(Hashtable map)
    {
        List<EventBrief> event_list = EventModel.GetEventBriefList();
        long nearest_run_time = TimerManager.GameTime() + EventModel.GetIntervalTime();
        for (int i = 0; i < event_list.Count; i++)
        {
            if (event_list[i].m_id != EventBrief.INVALID_ID)
            {
                if (event_list[i].m_event_status == EventStatus.NotStarted)
                {
                    if (nearest_run_time > event_list[i].m_begin_time)
                    {
                        nearest_run_time = event_list[i].m_begin_time;
                    }
                    
                }
                else
                {
                    if (nearest_run_time > event_list[i].m_end_time)
                    {
                        nearest_run_time = event_list[i].m_end_time;
                    }
                }
            }
        }

        ThemeEventStatusDetail theme_event_status = ThemeEventModel.GetThemeEventDataFreshStatus(999);
        if(theme_event_status.m_should_display)
        {
            if (nearest_run_time > theme_event_status.m_nearest_time)
            {
                nearest_run_time = theme_event_status.m_nearest_time;
            }
        }
        ThemeEventStatusDetail theme_event_status2 = ThemeEventModel.GetThemeEventDataFreshStatus(1000);
        if (theme_event_status2.m_should_display)
        {
            if (nearest_run_time > theme_event_status2.m_nearest_time)
            {
                nearest_run_time = theme_event_status2.m_nearest_time;
            }
        }
        ThemeEventStatusDetail theme_event_status3 = ThemeEventModel.GetThemeEventDataFreshStatus(1001);
        if (theme_event_status3.m_should_display)
        {
            if (nearest_run_time > theme_event_status3.m_nearest_time)
            {
                nearest_run_time = theme_event_status3.m_nearest_time;
            }
        }
        SetNearestTimer((int)RequestType.event_update, nearest_run_time, RefreshEvent, null, CheckCanRequest);
        MsgManager.Broadcast("data:action_event_main_update", new Hashtable());
    }

    /// <summary>
    /// Sends an immediate event request and leaves the event timer as it is.
    /// </summary>
    static void action_refresh_event()
    {
        MdNetParam request = EventModel.RequestAllEventInfo();
        NetProtocol.AsyncRequest(request);
    }

    static void action_svr_reward_window_new_update(Hashtable map)
    {
    }
    /// <summary>
    /// Keeps a meta timer armed at REQUEST_ASSET_INTERVAL; its callback RefreshMeta has an empty
    /// body.
    /// </summary>
    static void action_meta_update(Hashtable map)
    {
        long nearest_run_time = TimerManager.GameTime() + Const.REQUEST_ASSET_INTERVAL;
        SetNearestTimer((int)RequestType.meta, nearest_run_time, RefreshMeta, null, CheckCanRequest);
    }

    /// <summary>
    /// The message must carry the log text as a string under "log_content".
    /// </summary>
    static void action_send_net_log(Hashtable map)
    {
        string log_content = (string)map["log_content"];
        LogUtil.OperateLog(log_content);
    }

    /// <summary>
    /// The first response only builds the module md5 list. Later ones compare with it: a changed
    /// module triggers a full system reload and returns without rescheduling, otherwise each module
    /// needing data is fetched.
    /// </summary>
    static void action_op_md5_update(Hashtable map)
    {
        if(!Md5Model.IsInitModuleMd5()) 
        {
            Md5Model.InitModuleMd5List();
        } 
        else
        {
            List<string> need_get_data_module = new List<string>();
            bool is_module_changed = false;
            Md5Model.CheckAndUpdateMd5(ref is_module_changed, ref need_get_data_module);
            if(is_module_changed)
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"), null);
                return;
            } 
            else
            {
                for(int i = 0 ; i < need_get_data_module.Count ; i ++)
                {
                    SendGetDataRequest(need_get_data_module[i]);
                }
            }
        }
        // Same maintain scheduling as action_op_maintain_update: the interval, pulled earlier to
        // an upcoming maintenance begin or end.
        long nearest_run_time = TimerManager.GameTime() + Const.REQUEST_UPDATE_INTERVAL;
        MaintainInfo info = MaintainModel.GetMaintain();
        if (TimerManager.GameTime() < info.m_begin_time && nearest_run_time > info.m_begin_time)
        {
            nearest_run_time = info.m_begin_time;
        }
        if (TimerManager.GameTime() < info.m_end_time && nearest_run_time > info.m_end_time)
        {
            nearest_run_time = info.m_end_time;
        }
        SetNearestTimer((int)RequestType.maintain, nearest_run_time, RefreshUpdate, null, CheckCanRequest);
    }

    /// <summary>
    /// Only the "new_maintain" module is requested; other module names are ignored.
    /// </summary>
    private static void SendGetDataRequest(string module_name)
    {
        if (module_name == "new_maintain")
        {
            MdNetParam request = Md5Model.RequestGetData(module_name, string.Empty);
            NetProtocol.AsyncRequest(request);
        }
    }

    /// <summary>
    /// Resends the original NetParam unchanged.
    /// </summary>
    private static void RetryRequestGetData(Hashtable hash_param)
    {
        NetParam net_param = (NetParam)hash_param["net_param"];
        NetProtocol.AsyncRequest(net_param);
    }

    /// <summary>
    /// Refreshes BroadcastModel and then notifies the UI.
    /// </summary>
    public static void action_svr_broadcast_update(Hashtable map)
    {
        BroadcastModel.UpdateBroadcast();
        MsgManager.Broadcast("data:action_broadcast_update", new Hashtable());
    }

    /// <summary>
    /// Compares the player's alliance id with the cached one. Example: -1→5 only records; 0→5
    /// refreshes invite mail and broadcasts join; 5→7 refreshes mail only; 5→0 only updates the
    /// cache.
    /// </summary>
    static void action_mail_update(Hashtable hash_param)
    {
        JSONObject json = UserData.GetPlayerJson();
        if (JSONObject.IsValid(json))
        {
            // The JSON long is cast to int.
            int temp_aid = (int)json["aid"].l; // Main player alliance id
            if (temp_aid != m_cache_aid)
            {
                //不是第一次刷新不提示
                if (m_cache_aid != -1)
                {
                    if ((m_cache_aid == 0 && temp_aid > 0) || (m_cache_aid > 0 && temp_aid > 0))
                    {
                        MailModel.UpdateInviteMail(Const.MailToId.SYSTEM);
                    }

                    if (m_cache_aid == 0 && temp_aid > 0)
                    {
                        MsgManager.Broadcast(MsgHelper.Action("system", "action_join_alliance"), null);
                    }
                }

                m_cache_aid = temp_aid;
            }
        }
    }

    /// <summary>
    /// When SettingModel returns an item whose id differs from the stored language, that item's id
    /// is written back to the config.
    /// </summary>
    static void action_language_update(Hashtable param)
    { 
        int current_language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        PlayerLanguageItem player_language = SettingModel.GetPlayerLanguageById(current_language);

        if(player_language.m_id != current_language)
        {
            ConfigUtil.ModifyField(ConfigType.LANGUAGE,  new JSONObject(player_language.m_id));
        }
    }

    static void action_socket_data_updated(Hashtable param)
    {

    }

    /// <summary>
    /// A full title list replaces the snapshot that UpdateBlock diffs against.
    /// </summary>
    static void action_title_new_update(Hashtable param)
    {
        ManorModel.UpdateTitleList();
        m_title_list = ManorModel.ParseTitleOwner();
       
    }
    /// <summary>
    /// Incremental titles are applied to ManorModel first, and the returned owners are diffed
    /// against the snapshot.
    /// </summary>
    static void action_title_inc_update(Hashtable param)
    {
        ManorModel.UpdateTitleInc();
        List<Title> inc_title_list = ManorModel.UpdateTitleOwner();
        UpdateBlock(inc_title_list);
    }

    /// <summary>
    /// Matches titles by m_id. An unchanged title sid, occupant and sid means no change. Otherwise
    /// the new owner's cid is collected only if it is on the current map server, while the old
    /// owner's cid is collected from any server, and the entry is replaced. Unmatched titles are
    /// appended and their owner cid is collected.
    /// </summary>
    static void UpdateBlock(List<Title> title_list)
    {
        if (m_title_list == null)
        {
            return;
        }
        bool need_update = false;
        List<int> cid_list = new List<int>();
        for (int i = 0; i < title_list.Count; i++)
        {
            bool is_find = false;
            for (int j = 0; j < m_title_list.Count; j++)
            {
                if (title_list[i].m_id == m_title_list[j].m_id)
                {
                     if (title_list[i].m_title_sid == m_title_list[j].m_title_sid
                         &&title_list[i].m_occupy_player_id == m_title_list[j].m_occupy_player_id
                         &&title_list[i].m_sid == m_title_list[j].m_sid)
                     {
                         is_find = true;
                         break;
                     }
                     else
                     {
                         if (title_list[i].m_owner_cid != 0&&title_list[i].m_sid == MapModel.GetMapSvrId())
                         {
                             cid_list.Add(title_list[i].m_owner_cid);
                         }

                         if (m_title_list[j].m_owner_cid != 0)
                         {
                             cid_list.Add(m_title_list[j].m_owner_cid);
                         }
                         is_find = true;
                         // Replacing in place keeps the snapshot equal to the latest state for the
                         // next increment.
                         m_title_list[j] = title_list[i];
                         break;
                     }
                }
            }
            if (!is_find)//新加载
            {
                m_title_list.Add(title_list[i]);
                if (title_list[i].m_owner_cid != 0 && title_list[i].m_sid == MapModel.GetMapSvrId())
                {
                    cid_list.Add(title_list[i].m_owner_cid);
                }
            }
        }
        // The broadcast therefore always goes out, even with an empty list, and cid_list may
        // contain the same cid twice.
        need_update = true;//为解决大地图跳转问题，必须加载
        if (need_update)
        {
            Hashtable action_param = new Hashtable();
            action_param.Add("cid_list", cid_list);
            action_param.Add("force_update", true);
            MsgManager.Broadcast("data:action_update_block_list", action_param);
        }
        
       
    }
    /// <summary>
    /// Refreshes the other server's title list only while the map being viewed belongs to a server
    /// other than the player's.
    /// </summary>
    static void action_svr_throne_detail_info_update(Hashtable param)
    {
        if (MapModel.GetMapSvrId() != UserData.GetServerId())//服不一样走老接口
        {
            ManorModel.UpdateOtherSvrTitleList();
          
        }

    }

    /// <summary>
    /// The message must carry a bool under "is_all"; the cast throws if that key is missing or
    /// holds another type.
    /// </summary>
    static void action_refresh(Hashtable param)
    {
        bool is_all = (bool)param["is_all"];
        RquestLoginGet(is_all);

    }
    /// <summary>
    /// Tagged RequestType.none, so it leaves the base timer untouched. is_all sets a full refresh
    /// type.
    /// </summary>
    private static void RquestLoginGet(bool is_all)
    {
        MdNetParam request_av = new MdNetParam(Const.s_server_url, "login_get", (int)RequestType.none);
        if (is_all)
        {
            request_av.refresh_type = (int)RefreshType.all;
        }
        NetProtocol.AsyncRequest(request_av);
    }
    /// <summary>
    /// Status is updated from the message before comparing. Because the cached status starts false,
    /// the first call broadcasts only if a KvK event exists.
    /// </summary>
    static void action_kvk_event_refresh(Hashtable param)
    {
        ThemeEventModel.SetKvkStatus(param);
        ThemeEventModel.SetKvkKindomIdList();

        if(m_last_kvk_status != ThemeEventModel.HasKvkEvent())
        {
            MsgManager.Broadcast("data:kvk_event_update", new Hashtable());
        } 
        m_last_kvk_status = ThemeEventModel.HasKvkEvent();
    }
}
