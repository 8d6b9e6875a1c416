/*
 * Drives the main HUD window by answering named "Main:action_*" messages from MsgManager. Each
 * action either reads game models, packs the results into the message's Hashtable with AddParam
 * and hands it to RenderView, or broadcasts an "action_open" to another window. Init maps global
 * data and system events onto these actions, so model changes refresh the HUD without direct
 * calls. Several actions share state: the static current scene, the chat timestamps used to spot
 * new messages, and the action-list category, fold flag and per-category dictionary. UpdateAcsDic
 * builds that dictionary and AddActionListParam reads it. action_update_sceneinfo fans out to the
 * other refresh actions in a fixed order, with short pauses between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCtl : WindowBaseCtl
{
    /// <summary>
    /// Static, so the value is shared by every instance and survives closing and reopening the
    /// window. action_open and action_force_change_scene set it, and the update actions compare it
    /// against MainScene values to decide what the view should show.
    /// </summary>
    private static int m_cur_scene = 0;
    /// <summary>
    /// Makes only the very first bookmark open since this instance was created always ask the
    /// Bookmark window to reposition.
    /// </summary>
    private bool is_first = true;
    private int i = 10000;
    /// <summary>
    /// Keeps the rating pop-up from being queued more than once per instance, even though
    /// action_update_sceneinfo runs on every login update.
    /// </summary>
    private bool has_open_rate = false;
    /// <summary>
    /// Holds the position id from the last obstacle click, because action_clear_btn later sends it
    /// as "building_pos" without receiving it again.
    /// </summary>
    private int m_last_pos_id;
    /// <summary>
    /// Set only by action_show_enter_status. action_kindom_enter_btn reads its name, so the enter
    /// action needs the show action to have run first, or it dereferences null.
    /// </summary>
    private Transform cur_server_block = null;
    /// <summary>
    /// Newest world-chat tick already reported to the view. action_chat_update sets "world_update"
    /// true only when a newer tick appears, so each new message raises the flag once.
    /// </summary>
    private long m_world_chat_update_time = 0;
    /// <summary>
    /// Same as the world timestamp, but for alliance chat. It can also be overwritten by
    /// action_chat_time_update and reset to 0 when the player leaves the alliance.
    /// </summary>
    private long m_alliance_chat_update_time = 0;
    /// <summary>
    /// Re-entry guard for action_task_btn. It stays true from the tap until about one second after
    /// the Task window is opened.
    /// </summary>
    private bool is_action_task_btn_doing = false;

    /// <summary>
    /// Category currently selected in the action-progress list. It starts at BUILD and changes
    /// through action_click_task or SetSelectCateory.
    /// </summary>
    private int m_select_cateory = 1;
    /// <summary>
    /// Whether the action list is collapsed. It is toggled by re-clicking the selected category,
    /// and forced by the fold/unfold buttons and by category changes.
    /// </summary>
    private bool m_is_fold = true;

    /// <summary>
    /// Per-category progress data keyed by the ACTION_CATEGORY value. EnsureAcsDic and UpdateAcsDic
    /// guarantee entries for every key from BUILD to MARCH before anything indexes it.
    /// </summary>
    private Dictionary<int, ActionCateoryStatus> m_acs_dic = new Dictionary<int, ActionCateoryStatus>();

    private bool is_second_queue_active = false;

    /// <summary>
    /// Resets the action-list selection, fold flag and dictionary on every init, so a recreated
    /// window never shows stale progress data. The base init then runs to completion before this
    /// coroutine ends.
    /// </summary>
    public override IEnumerator action_init(Hashtable hash_param)
    {
        m_cur_scene = (int)MainScene.main;
        m_select_cateory = (int)ACTION_CATEGORY.BUILD;
        m_is_fold = true;
        m_acs_dic = new Dictionary<int, ActionCateoryStatus>();
        yield return StartCoroutine(base.action_init(hash_param));
    }

    /// <summary>
    /// Registers static listeners, each mapping an event name to a Main action. One event may fan
    /// out to several actions: the broadcast update feeds both broadcast handlers, and joining an
    /// alliance refreshes both the theme button and the progress list. Three separate event lists
    /// share the single theme-event handler.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener("data:action_svr_login_update", MsgHelper.Action("Main", "action_update_sceneinfo"));
        MsgManager.AddListener("system:action_change_to_main_scene", MsgHelper.Action("Main", "action_force_change_scene"));
        MsgManager.AddListener("refresh:action_update_city_distance", MsgHelper.Action("Main", "action_refresh_cur_pos"));
        MsgManager.AddListener("data:action_op_iap_promote_update", MsgHelper.Action("Main", "action_iap_promote_update"));

        MsgManager.AddListener("data:action_svr_time_quest_update", MsgHelper.Action("Main", "action_mystery_gift_update"));

        MsgManager.AddListener("data:action_chat_main_update", MsgHelper.Action("Main", "action_chat_update"));
        MsgManager.AddListener("data:action_chat_time_update", MsgHelper.Action("Main", "action_chat_time_update"));

        MsgManager.AddListener("data:action_svr_action_list_update", MsgHelper.Action("Main", "action_march_update"));

        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_leave_update"), MsgHelper.Action("Main", "action_alliance_leave_update"));

        MsgManager.AddListener("system:action_action_status_change", MsgHelper.Action("Main", "action_refresh_progress_status"));
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_statue_update"), MsgHelper.Action("Main", "action_update_alliance_count"));
        MsgManager.AddListener(MsgHelper.Action("system", "action_main_scene_click_space"), MsgHelper.Action("Main", "action_handle_click_space"));
        MsgManager.AddListener(MsgHelper.Action("system", "guide_begin"), MsgHelper.Action("Main", "action_guide_begin"));

        MsgManager.AddListener("data:action_broadcast_update", MsgHelper.Action("Main", "action_medium_broadcast_update"));
        MsgManager.AddListener("data:action_broadcast_update", MsgHelper.Action("Main", "action_senior_broadcast_update"));
        MsgManager.AddListener("data:action_svr_bounty_update", MsgHelper.Action("Main", "action_svr_bounty_update"));
        MsgManager.AddListener("data:action_svr_theme_event_list_update", MsgHelper.Action("Main", "action_svr_theme_event_update"));
        MsgManager.AddListener("data:action_svr_theme_al_event_list_update", MsgHelper.Action("Main", "action_svr_theme_event_update"));
        MsgManager.AddListener("data:action_svr_kvk_event_list_update", MsgHelper.Action("Main", "action_svr_theme_event_update"));
        MsgManager.AddListener("data:action_svr_blog_time_update", MsgHelper.Action("Main", "action_svr_blog_time_update"));

        // Listens on the ASY_REQ_PREFIX form of Main:action_reset_btn and routes it back to that
        // same action, which in turn rebuilds the progress list.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Main", "action_reset_btn"), MsgHelper.Action("Main", "action_reset_btn"));

        // join Alliance
        MsgManager.AddListener(MsgHelper.Action("system", "action_join_alliance"), MsgHelper.Action("Main", "action_refresh_theme_btn_status"));
        MsgManager.AddListener(MsgHelper.Action("system", "action_join_alliance"), MsgHelper.Action("Main", "action_refresh_progress_status"));
        MsgManager.AddListener(MsgHelper.Action("system", "action_alliance_leave"), MsgHelper.Action("Main", "action_refresh_progress_status"));
    }

    /// <summary>
    /// Takes pos_id from the incoming message and re-adds it as a render parameter. The cast throws
    /// if the key is missing or does not hold a boxed int.
    /// </summary>
    IEnumerator action_handle_click_building(Hashtable map)
    {
        int pos_id = (int)map["pos_id"];
        AddParam(map, "pos_id", pos_id);
        RenderView(map);
        yield break;
    }

    IEnumerator action_handle_click_obstacle(Hashtable map)
    {
        // Remembers the obstacle position as well as rendering it, so that a later clear-button
        // press can open BuildingDetail for the same spot.
        m_last_pos_id = (int)map["pos_id"];
        AddParam(map, "pos_id", m_last_pos_id);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Copies "force_hide" and "trans" only when the sender supplied them, so the view can tell a
    /// missing key apart from a present value.
    /// </summary>
    IEnumerator action_handle_click_space(Hashtable map)
    {
        if (map.ContainsKey("force_hide"))
        {
            AddParam(map, "force_hide", map["force_hide"]);
        }
        if (map.ContainsKey("trans"))
        {
            AddParam(map, "trans", map["trans"]);
        }
        RenderView(map);
        yield break;
    }

    IEnumerator action_handle_click_other(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
    IEnumerator action_show_enter_status(Hashtable map)
    {
        // Caches the clicked server block so the enter button, which arrives as a separate
        // message, knows which block to use.
        cur_server_block = (Transform)map["trans"];
        RenderView(map);
        yield break;
    }

    IEnumerator action_kindom_enter_btn(Hashtable map)
    {
        // Parses the block's name into map coordinates, converts them to a tile id, and looks up
        // the server that owns that tile.
        string name = cur_server_block.name;
        int tile_id = CityModel.CoordToId(MapBlockCreate.NameToCoord(name));
        int server_id = ServerModel.GetServerTile(tile_id).m_id;
        // If that server is in maintenance, shows an error window instead of switching maps. The
        // window's OK callback is action_maintain_callback, which returns the player to their own
        // server at their current coordinates.
        if (MaintainModel.IsCurSvrInMaintain(server_id))
        {
            SetErrorWindow(DocmData.GetLabel(10114), MsgHelper.Action(m_cur_plugin, "action_maintain_callback"));
            yield break;
        }

        // Otherwise jumps to the chosen server at the coordinates of a fixed tile id, converted
        // through CityModel.IdToCoord.
        Coord throne_pos = CityModel.IdToCoord(2500600L);
        MdUtil.SwitchToWorldMap(server_id, throne_pos.m_x, throne_pos.m_y, true, false);
        yield break;
    }

    IEnumerator action_maintain_callback(Hashtable map)
    {
        int server_id = UserData.GetServerId();
        Coord cur_coord = CityModel.GetCurrCoord();
        MdUtil.SwitchToWorldMap(server_id, cur_coord.m_x, cur_coord.m_y, true, false);
        yield break;
    }

    /// <summary>
    /// Packs the status, the content text and the OK callback message name into a fresh map and
    /// opens the Error window with it.
    /// </summary>
    private void SetErrorWindow(string content, string ok_callback, string cancel_callback = "", int status = 0)
    {
        Hashtable map = new Hashtable();
        map.Add("status", status);
        map.Add("content", content);
        map.Add("ok_callback", ok_callback);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
    }

    IEnumerator action_handle_long_press(Hashtable map)
    {
        int pos_id = (int)map["pos_id"];
        Hashtable hash = new Hashtable();
        hash.Add("pos_id", pos_id);
        hash.Add("status", 1); // 0 edit tool bar 1 build tool bar
        MsgManager.Broadcast(MsgHelper.Action("Edit", "action_open"), hash);
        yield break;
    }

    IEnumerator action_clear_btn(Hashtable map)
    {
        Hashtable param = new Hashtable();
        param.Add("building_pos", m_last_pos_id);
        // Opens the detail view for the position stored by the last obstacle click, then asks
        // FreeMap to reset object colours before re-rendering.
        MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_open"), param);
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_reset_obj_color"), new Hashtable());
        RenderView(map);
        yield break;
    }

    IEnumerator action_build_btn(Hashtable map)
    {
        Hashtable hash = new Hashtable();
        hash.Add("building_pos", 0);
        MsgManager.Broadcast(MsgHelper.Action("CreateBuilding", "action_open"), hash);
        RenderView(map);
        yield break;
    }

    IEnumerator action_edit_btn(Hashtable map)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        MsgManager.Broadcast(MsgHelper.Action("Edit", "action_open"), hash);
        // Entering edit mode closes this HUD window by message, just after opening the Edit
        // toolbar with status 0.
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_reset_obj_color"), new Hashtable());
        RenderView(map);
        yield break;
    }

    #region iap promote actions
    IEnumerator action_iap_promote_update(Hashtable map)
    {
        // The promotion is shown only when one exists and no guide is running. "iap_detail" is
        // added only in that case.
        bool iap_promote = IapPromoteModel.HasIapPromote() && GuideModel.IsGuideing() == false;
        if (iap_promote == true)
        {
            IapPromoteBrief detail = IapPromoteModel.GetTopIapPromote();
            AddParam(map, "iap_detail", detail);
        }
        // Lets the view tell whether the player is in the main scene. The promotion and mystery
        // gift flags use this to decide visibility.
        AddParam(map, "main_scene", m_cur_scene == (int)MainScene.main);
        AddParam(map, "iap_promote", iap_promote);
        RenderView(map);
        yield break;
    }

    IEnumerator action_iap_promote_box(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());
        yield break;
    }
    #endregion

    #region mystery gift
    IEnumerator action_mystery_gift_update(Hashtable map)
    {
        AddParam(map, "main_scene", m_cur_scene == (int)MainScene.main); // show in main scene
        AddParam(map, "gift", UserData.GetMysteryGift());
        RenderView(map);
        yield break;
    }
    #endregion

    #region server chat

    IEnumerator action_set_chat_channel(Hashtable map)
    {
        ClearParam(map);
        AddParam(map, "chat_type", map["chat_type"]);
        RenderView(map);
        yield break;
    }

    IEnumerator action_chat_update(Hashtable map)
    {
        // Finds the newest tick among the peeked world chats. For example, if the stored value is
        // 100 and the newest tick is 120, "world_update" is true and 120 is stored. A repeat call
        // with the same list then gives false.
        List<Chat> world_list = ChatModel.GetPeekChatList((int)CHAT_TYPE.WORLD);
        long world_last_time = 0;
        foreach (Chat chat in world_list)
        {
            if (chat.m_tick_time > world_last_time)
            {
                world_last_time = chat.m_tick_time;
            }
        }
        if (world_last_time > m_world_chat_update_time)
        {
            AddParam(map, "world_update", true);
            m_world_chat_update_time = world_last_time;
        }
        else
        {
            AddParam(map, "world_update", false);
        }
        // Pads the front of the list with placeholder chats whose user id is -1, so the view
        // always gets at least two rows. An empty list becomes two placeholders, and a single real
        // chat ends up at index 1.
        while (world_list.Count < 2)
        {
            Chat chat = new Chat();
            chat.m_user_id = -1;
            world_list.Insert(0, chat);
        }
        AddParam(map, "world_list", world_list);

        // Defaults "ally_update" to false. It is set to true only when the player is in an
        // alliance and a newer alliance tick is found.
        AddParam(map, "ally_update", false);
        if (AllianceModel.HasJoin() == true)
        {
            AddParam(map, "join_alliance", true);
            List<Chat> alliance_list = ChatModel.GetPeekChatList((int)CHAT_TYPE.ALLIANCE);
            long ally_last_time = 0;
            foreach (Chat chat in alliance_list)
            {
                if (chat.m_tick_time > ally_last_time)
                {
                    ally_last_time = chat.m_tick_time;
                }
            }
            if (ally_last_time > m_alliance_chat_update_time)
            {
                AddParam(map, "ally_update", true);
                m_alliance_chat_update_time = ally_last_time;
            }
            while (alliance_list.Count < 2)
            {
                Chat chat = new Chat();
                chat.m_user_id = -1;
                alliance_list.Insert(0, chat);
            }
            AddParam(map, "ally_list", alliance_list);
        }
        else
        {
            AddParam(map, "join_alliance", false);
        }
        // Unread counts come from the chats returned for each channel's stored view time, minus
        // those sent by the current user. For example, five world chats of which two are the
        // player's own give "world_unread_num" 3.
        List<Chat> world_chat_list = ChatModel.GetChatList((int)CHAT_TYPE.WORLD, ChatModel.GetWorldViewTime());
        List<Chat> al_chat_list = ChatModel.GetChatList((int)CHAT_TYPE.ALLIANCE, ChatModel.GetAllianceViewTime());
        int unread_chat_num = 0;
        for (int i = 0; i < world_chat_list.Count; i++)
        {
            Chat chat = (Chat)world_chat_list[i];
            if (chat.m_user_id != UserData.GetUserId())
            {
                unread_chat_num++;
            }
        }
        AddParam(map, "world_unread_num", unread_chat_num);

        unread_chat_num = 0;
        for (int i = 0; i < al_chat_list.Count; i++)
        {
            Chat chat = (Chat)al_chat_list[i];
            if (chat.m_user_id != UserData.GetUserId())
            {
                unread_chat_num++;
            }
        }
        AddParam(map, "alliance_unread_num", unread_chat_num);
        RenderView(map);
        yield break;
    }

    IEnumerator action_drag_main_chat_world_btn(Hashtable map)
    {
        // A leftward drag (negative x) on the world chat button, while the player has no alliance,
        // opens the Chat window on the alliance tab. Every other drag is ignored.
        Vector2 delta = (Vector2)map["delta"];
        if (delta.x < 0 && AllianceModel.HasJoin() == false)
        {
            Hashtable param = new Hashtable();
            param.Add("status", (int)CHAT_TYPE.ALLIANCE);
            MsgManager.Broadcast(MsgHelper.Action("Chat", "action_open"), param);
        }
        yield break;
    }

    IEnumerator action_chat_time_update(Hashtable map)
    {
        // Takes the alliance timestamp from the message and then requests a chat refresh, so
        // "ally_update" is computed against the new baseline.
        m_alliance_chat_update_time = (long)map["alliance_time"];
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_chat_update"), new Hashtable());
        yield break;
    }

    IEnumerator action_alliance_leave_update(Hashtable map)
    {
        // Resets the alliance baseline to 0, so the first alliance chat seen after rejoining
        // counts as new.
        m_alliance_chat_update_time = 0;
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_chat_update"), new Hashtable());
        yield break;
    }
    #endregion

    #region march 
    IEnumerator action_march_update(Hashtable map)
    {
        // The march icon is shown only in the world-map scene with at least one march, but the
        // counts are always sent.
        bool world_scene = m_cur_scene == (int)MainScene.world_map;
        int march_num = ActionModel.GetMarchListNum();
        int max_num = ActionModel.GetMaxMarcheNum();
        bool has_march = march_num > 0;
        AddParam(map, "show_icon", world_scene && has_march);
        AddParam(map, "march_num", march_num);
        AddParam(map, "max_num", max_num);
        RenderView(map);
        yield break;
    }

    IEnumerator action_main_march_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("March", "action_open"), new Hashtable());
        yield break;
    }
    #endregion

    IEnumerator action_update_user_info(Hashtable map)
    {

        PlayerDetail pd = PlayerModel.GetSelfPlayerDetail();
        AddParam(map, "user", pd);
        AddParam(map, "has_remain_point", PlayerModel.HasRemainPoint());
        RenderView(map);
        yield break;
    }

    IEnumerator action_update_gems(Hashtable map)
    {
        int gems = UserData.GetGems();
        AddParam(map, "gems", gems);
        RenderView(map);
        yield break;
    }

    IEnumerator action__d_resouce_item(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        int res_id = (int)Util.GetLongParam(trans.name);

        Hashtable param = new Hashtable();
        param.Add("resource_id", res_id);
        MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
        yield break;
    }

    #region task icon
    IEnumerator action_update_task_status(Hashtable map)
    {
        ClearParam(map);
        // When the config switch is off, "status" is never added and the view gets only
        // "task_turn_on" false.
        bool task_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_TASK);
        if (task_turn_on == true)
        {
            // The task status and the window checks below are read only after the current frame
            // has finished.
            yield return new WaitForEndOfFrame();
            int status = TaskModel.GetTaskNotiStatus();
            if (status == (int)TaskModel.Status.CHANGED || status == (int)TaskModel.Status.COMPLETE)
            {
                // Forces status to 0, so no notification is shown, whenever a guide, age change,
                // pop window, disabled animation switch, tip or open Tip window is present. This
                // applies only to the CHANGED and COMPLETE states.
                if (GuideModel.IsGuideing() || CityModel.IsAgeChanging()    // 1 guiding
                    || GuideModel.IsNotForceGuideing()                      // 2 not force guiding
                    || PopWindowModel.HasPopWindow() || PopWindowModel.IsShowingWindow()    // 3 has pop window or showing window
                    || !PopQueueModel.GetAnimSwitch(AnimSwitchType.MAIN_TASK_NEW)
                    || TipModel.HasTips() || WindowManager.GetAtive("Tip")  // 4 has tips or tip window
                  )
                {
                    status = 0;
                }
            }
            AddParam(map, "status", status);
        }
        AddParam(map, "task_turn_on", task_turn_on);
        RenderView(map);
        yield break;
    }

    IEnumerator action_task_extra_btn(Hashtable hash_param)
    {
        // Routes the extra button through action_task_btn as a message, so the same re-entry guard
        // covers both buttons.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_task_btn"), new Hashtable());
        yield break;
    }

    IEnumerator action_update_alliance_count(Hashtable map)
    {
        bool has_join_al = AllianceModel.HasJoin();
        AddParam(map, "has_join_al", has_join_al);
        if (has_join_al == true)
        {
            int can_help_cnt = AllianceModel.GetCanHelpNum();
            AddParam(map, "al_help_count", can_help_cnt);
        }
        RenderView(map);
        yield break;
    }
    #endregion

    IEnumerator action_update_icon_status(Hashtable map)
    {
        // Triggers the alliance help count refresh as a separate message with a null parameter
        // map.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_alliance_count"), null);

        // Incoming attacks and reinforcements are reported only when a watch tower exists, meaning
        // its maximum built level is above 0, even if the watch tower lists are not empty.
        bool has_watch_tower = BuildingModel.GetMaxLevelByFunction((int)BuildingType.WATCH_TOWER) > 0;
        bool has_incoming_attack = WatchTowerModel.GetUnfriendlyList().Count > 0 && has_watch_tower;
        bool attack_icon_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_ATTACK);
        AddParam(map, "has_incoming_attack", has_incoming_attack);
        AddParam(map, "attack_icon_turn_on", attack_icon_turn_on);

        bool has_incoming_help = WatchTowerModel.GetFriendlyList().Count > 0 && has_watch_tower;
        AddParam(map, "has_incoming_help", has_incoming_help);
        bool rally_war_icon_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_RALLY_WAR);
        AddParam(map, "rally_war_count", RallyWarModel.GetCurWarNum());
        AddParam(map, "rally_war_icon_turn_on", rally_war_icon_turn_on);
        AddParam(map, "has_active_buff", BuffInfoModel.HasActiveBuff());

        IdfaAd idfa_ad = OpData.GetIdfaAd();
        AddParam(map, "idfa_ad", idfa_ad);

        bool broadcast_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BROADCAST);
        AddParam(map, "broadcast_turn_on", broadcast_turn_on);

        RenderView(map);
        yield break;
    }

    IEnumerator action_attack_btn(Hashtable map)
    {
        // A negative position means no watch tower was found, and then nothing opens.
        int pos = BuildingModel.GetPosByType((int)BuildingType.WATCH_TOWER);
        if (pos < 0)
        {
            yield break;
        }
        Hashtable param = new Hashtable();
        param.Add("status", (int)WatchTower.INCOMING_UNFRIENDLE);
        param.Add("building_pos", pos);
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_open"), param);
        yield break;
    }

    IEnumerator action_reinforce_btn(Hashtable map)
    {
        int pos = BuildingModel.GetPosByType((int)BuildingType.WATCH_TOWER);
        if (pos < 0)
        {
            yield break;
        }
        Hashtable param = new Hashtable();
        param.Add("status", (int)WatchTower.INCOMING_FRIENDLE);
        param.Add("building_pos", pos);
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_open"), param);
        yield break;
    }

    IEnumerator action_rally_war_btn(Hashtable map)
    {
        Hashtable hash = new Hashtable();
        hash.Add("page_state", (int)(RALLY_WAR_PAGE.ATTACK_LIST));
        // Chooses the opening tab. Attacks take priority, the reinforce tab is used only when
        // there are no attacks but there are defences, and with both lists empty it falls back to
        // the attack list. "page_state" is always ATTACK_LIST.
        int attack_count = RallyWarModel.GetRallyWarAttack().Count;
        int status;

        if (attack_count > 0)
        {
            status = (int)RALLY_WAR_PAGE.ATTACK_LIST;
        }
        else
        {
            int defence_count = RallyWarModel.GetRallyWarDefend().Count;

            status = (defence_count > 0 ? (int)RALLY_WAR_PAGE.REINFORCE_TROOPS: (int)RALLY_WAR_PAGE.ATTACK_LIST);
        }
        hash.Add("status", status);
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), hash);
        yield break;
    }

    /// <summary>
    /// Sends the refresh through the message bus rather than calling it, so the list rebuild runs
    /// as its own action coroutine.
    /// </summary>
    private void UpdateProgressStatus()
    {
        Hashtable hash = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_progress_status"), hash);
    }

    /// <summary>
    /// Fans a login update out to the HUD refreshes in a fixed order: user info and gems, icons,
    /// building queue, task status, then chat. need_wait defaults to true and adds a 0.1 s pause
    /// before each group, about 0.5 s in total. A false value sends them all in one step.
    /// </summary>
    IEnumerator action_update_sceneinfo(Hashtable hash_param)
    {
        ClearParam(hash_param);
        // wait 

        bool need_wait = true;
        if (hash_param.ContainsKey("need_wait"))
        {
            need_wait = (bool)hash_param["need_wait"];
        }
        if (need_wait == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_user_info"), null);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_gems"), null);

        if (need_wait == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_icon_status"), null);

        if (need_wait == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_building_queue_status"), null);

        if (need_wait == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_task_status"), null);

        if (need_wait == true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_chat_update"), null);

        // Queues the rating pop-up only the first time UserData.OpenRating reports true for this
        // instance.
        if (has_open_rate == false && UserData.OpenRating() == true)
        {
            has_open_rate = true;
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_rate"), null);
        }
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // Hashtable.Add throws if the caller already put "close_sound" in the map. The base open
        // has to finish before the scene parameters are added.
        hash_param.Add("close_sound", true);
        yield return StartCoroutine(base.action_open(hash_param));
        ClearParam(hash_param);
        // "scene_type" is optional. Without it, the static scene kept from earlier calls is
        // rendered and passed on.
        if (hash_param.Contains("scene_type"))
        {
            m_cur_scene = (int)hash_param["scene_type"];
        }
        AddParam(hash_param, "scene_type", m_cur_scene);
        AddParam(hash_param, "cur_pos", CityModel.GetCurrCoord());
        if (hash_param.ContainsKey("login"))
        {
            bool login = (bool)hash_param["login"];
            AddParam(hash_param, "login", login);
        }
        RenderView(hash_param);
        // Opens MainMetro with the same scene type so that both windows agree on the scene.
        Hashtable metro_param = new Hashtable();
        metro_param.Add("scene_type", m_cur_scene);
        MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_open"), metro_param);
        yield return false;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        // MainMetro is always closed together with this window.
        MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_close"), null);
        yield return false;
    }

    public IEnumerator action_buff_info_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    public IEnumerator action_main_rank_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    /// <summary>
    /// Re-entry guard: a tap that arrives while an earlier one is still in its one-second hold
    /// returns at once.
    /// </summary>
    public IEnumerator action_task_btn(Hashtable hash_param)
    {
        if (is_action_task_btn_doing == true)
        {
            yield break;
        }
        is_action_task_btn_doing = true;
        ClearParam(hash_param);
        int status = TaskModel.GetTaskNotiStatus();
        Hashtable hash = new Hashtable();
        hash.Add("task_status", status);
        // A CHANGED status with a positive task id marks both the notification and the task as
        // checked and opens Task on that id. CHANGED without an id sets the status to HAS_NEW
        // first. Every other status opens Task directly.
        if (status == (int)TaskModel.Status.CHANGED)
        {
            int task_id = TaskModel.GetLatestUpdateTaskId();
            if (task_id > 0)
            {
                hash.Add("task_id", task_id);
                //// do check task changed
                TaskModel.MarkNotiAsCheck();
                TaskModel.MarkAsCheck(task_id);
                MsgManager.Broadcast(MsgHelper.Action("Task", "action_open"), hash);

            }
            else
            {
                TaskModel.SetCurTaskStatus((int)TaskModel.Status.HAS_NEW);
                MsgManager.Broadcast(MsgHelper.Action("Task", "action_open"), hash);
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("Task", "action_open"), hash);
        }

        // Refreshes the task icon after the frame, then waits one second before releasing the
        // guard and re-rendering, so extra taps in that second are dropped.
        yield return new WaitForEndOfFrame();
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_task_status"), new Hashtable());
        yield return new WaitForSeconds(1);
        is_action_task_btn_doing = false;
        RenderView(hash_param);
    }

    /// <summary>
    /// "cur_pos" and "cur_city_pos" must be present. The local positions are optional and default
    /// to Vector3.zero. All values are read before ClearParam and then re-added under the view's
    /// key names.
    /// </summary>
    IEnumerator action_refresh_cur_pos(Hashtable hash_param)
    {
        // refresh
        Coord cur_pos = (Coord)hash_param["cur_pos"];
        Vector3 cur_center_pos = Vector3.zero;
        Vector3 cur_city_pos = Vector3.zero;
        Coord cur_city_coord = (Coord)hash_param["cur_city_pos"];


        if (hash_param.Contains("cur_center_local_pos"))
        {
            cur_center_pos = (Vector3)hash_param["cur_center_local_pos"];
        }
        if (hash_param.Contains("cur_city_local_pos"))
        {
            cur_city_pos = (Vector3)hash_param["cur_city_local_pos"];
        }
        ClearParam(hash_param);
        AddParam(hash_param, "cur_city_coord", cur_city_coord);
        AddParam(hash_param, "cur_pos", cur_pos);
        AddParam(hash_param, "cur_center_pos", cur_center_pos);
        AddParam(hash_param, "cur_city_pos", cur_city_pos);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_main_chat_world_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        Hashtable map = new Hashtable();
        map.Add("status", (int)MainScene.main);
        MsgManager.Broadcast(MsgHelper.Action("Chat", "action_open"), map);
        // Refreshes the chat preview right after the Chat window opens, using the same handler
        // that the data events use.
        MsgManager.Broadcast("Main:action_chat_update", new Hashtable());
        yield return false;
    }

    IEnumerator action_main_chat_alliance_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("status", (int)MainScene.world_map);
        MsgManager.Broadcast(MsgHelper.Action("Chat", "action_open"), map);
        MsgManager.Broadcast("Main:action_chat_update", new Hashtable());
        yield return false;
    }

    IEnumerator action_kindom_coord_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("CoordJump", "action_open"), null);
        yield return false;
    }

    IEnumerator action_server_coord_btn(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", 1);
        MsgManager.Broadcast(MsgHelper.Action("CoordJump", "action_open"), hash);
        yield return false;
    }

    IEnumerator action_kindom_server_btn(Hashtable hash_param)
    {
        int server_id = UserData.GetServerId();
        MdUtil.SwitchToServerMap(server_id);
        yield return false;
    }

    IEnumerator action_manor_idol_guide_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("MapManorGuide", "action_open"), null);
        yield return false;
    }

    IEnumerator action_server_btn(Hashtable hash_param)
    {
        ChangeToWorldMap();
        yield return false;
    }

    /// <summary>
    /// Both keys are optional. "delay" must hold a boxed float, or the cast throws. The window is
    /// reopened only after the optional wait, so the new scene value is already stored when
    /// action_open reads it.
    /// </summary>
    IEnumerator action_force_change_scene(Hashtable map)
    {
        if (map.ContainsKey("cur_scene"))
        {
            m_cur_scene = (int)map["cur_scene"];
        }
        if (map.ContainsKey("delay"))
        {
            yield return new WaitForSeconds((float)map["delay"]);
        }
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_open"), null);
    }

    IEnumerator action_server_map_btn(Hashtable hash_param)
    {
        ChangeToWorldMap();
        yield return false;
    }

    /// <summary>
    /// While a guide runs, the switch goes to the player's current city coordinates. Otherwise it
    /// is given 0, 0. Any other map windows are closed afterwards in both cases.
    /// </summary>
    private void ChangeToWorldMap()
    {
        if (GuideModel.IsGuideing())
        {
            Coord guilde_coord = CityModel.GetCurrCoord();
            MdUtil.SwitchToWorldMap(guilde_coord.m_x, CityModel.GetCurrCoord().m_y, false, true, false);
        }
        else
        {
            MdUtil.SwitchToWorldMap(0, 0, false, true, false);
        }
        MdUtil.CloseOtherMapWindow(null);
    }

    IEnumerator action_world_map_btn(Hashtable hash_param)
    {
        MusicManager.Play(Enum_Music.Click_Map.ToString(), true);
        MdUtil.SwitchToMainScene();
        MdUtil.CloseOtherMapWindow(null);
        yield return false;
    }

    IEnumerator action_mystery_gift_root(Hashtable map)
    {
        ClearParam(map);
        MsgManager.Broadcast(MsgHelper.Action("MysteryGift", "action_open"), new Hashtable());
        yield return false;
    }

    #region action list
    IEnumerator action_click_task(Hashtable hash_param)
    {
        // Takes the category from the message, logs it, and rebuilds the list through
        // action_refresh_progress_status rather than rendering here.
        m_select_cateory = (int)hash_param["cateory"];
        Debug.Log("Action Update : " + ((ACTION_CATEGORY)m_select_cateory).ToString());
        UpdateProgressStatus();
        yield return false;
    }

    IEnumerator action_task_build_btn(Hashtable hash_param)
    {
        // A true result means the selected category was clicked again with two or fewer actions,
        // so nothing is rendered.
        if (SetSelectCateory((int)ACTION_CATEGORY.BUILD) == true)
        {
            yield break;
        }
        AddActionListParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_task_train_btn(Hashtable hash_param)
    {
        if (SetSelectCateory((int)ACTION_CATEGORY.TRAIN) == true)
        {
           yield break;
        }
        AddActionListParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_task_march_btn(Hashtable hash_param)
    {
        if (SetSelectCateory((int)ACTION_CATEGORY.MARCH) == true)
        {
           yield break;
        }
        AddActionListParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    /// <summary>
    /// When the already selected category is clicked again, it returns true, which tells the caller
    /// to ignore the click, if that category has two or fewer actions; otherwise it toggles the
    /// fold flag. When a different category is clicked, it selects it, folds only when it has two
    /// or fewer actions, and returns false. For example, BUILD is selected and folded with three
    /// actions: clicking BUILD unfolds it. Clicking TRAIN, which has one action, then selects TRAIN
    /// folded.
    /// </summary>
    private bool SetSelectCateory(int cateory)
    {
        bool ret = false;
        // Guarantees that every key from BUILD to MARCH exists before the indexer below runs, so
        // it cannot throw KeyNotFoundException.
        EnsureAcsDic();
        ActionCateoryStatus acs = m_acs_dic[cateory];
        if (m_select_cateory == cateory)
        {
            ret = acs.m_action_list.Count <= 2;
            if (ret == false)
            {
                m_is_fold = !m_is_fold;
            }
        }
        else
        {
            m_is_fold = (acs.m_action_list.Count <= 2);
            m_select_cateory = cateory;
        }
        
        return ret;
    }

    private void AddActionListParam(Hashtable hash_param)
    {
        EnsureAcsDic();
        // Only the selected category's list is re-sorted, newest action id first, on every render.
        m_acs_dic[m_select_cateory].m_action_list.Sort(SortAction);
        AddParam(hash_param, "acs_dic", m_acs_dic);
        AddParam(hash_param, "is_fold", m_is_fold);
        AddParam(hash_param, "cateory", m_select_cateory);
        // Marks the render as user-initiated. action_refresh_progress_status adds "is_click" false
        // after this for automatic refreshes.
        AddParam(hash_param, "is_click", true);
    }

    IEnumerator action_fold_btn(Hashtable hash_param)
    {
        m_is_fold = true;
        AddActionListParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_unfold_btn(Hashtable hash_param)
    {
        m_is_fold = false;
        AddActionListParam(hash_param);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_refresh_progress_status(Hashtable hash_param)
    {
        UpdateAcsDic();
        AddActionListParam(hash_param);
        AddParam(hash_param, "is_click", false);
        RenderView(hash_param);
        yield return false;
    }

    /// <summary>
    /// Rebuilds the dictionary from scratch. It groups the actions with relation type NONE by
    /// category, keeping only the categories MainModel accepts, and then finalises each category
    /// from BUILD to MARCH. Accepted categories outside that range keep their raw, unfiltered
    /// lists.
    /// </summary>
    private void UpdateAcsDic()
    {
        m_acs_dic = new Dictionary<int, ActionCateoryStatus>();
        foreach (ActionDetail ad in ActionModel.GetActionDetailListByRelation((int)ACT_RELATION_TYPE.NONE))
        {
            int cateory = ad.m_action_category;
            if (MainModel.IsTargetCateory(cateory))
            {
                if (m_acs_dic.ContainsKey(cateory))
                {
                    m_acs_dic[cateory].m_action_list.Add(ad);
                }
                else
                {
                    ActionCateoryStatus acs = new ActionCateoryStatus(true);
                    acs.m_action_list.Add(ad);
                    m_acs_dic.Add(cateory, acs);
                }
            }
        }
        for (int i = (int)ACTION_CATEGORY.BUILD; i <= (int)ACTION_CATEGORY.MARCH; i++)
        {
            ActionCateoryStatus acs = new ActionCateoryStatus(true);
            if (m_acs_dic.ContainsKey(i))
            {
                acs = m_acs_dic[i];
                // The entry is taken out, updated through ref and stored again under the same key.
                // That way the stored value reflects the update whether ActionCateoryStatus is a
                // class or a struct. Categories with no actions get a fresh empty entry.
                m_acs_dic.Remove(i);
            }
            AddActionCateoryStatusInfo(i, ref acs);
            m_acs_dic.Add(i, acs);
        }
    }

    private void EnsureAcsDic()
    {
        for (int i = (int)ACTION_CATEGORY.BUILD; i <= (int)ACTION_CATEGORY.MARCH; i++)
        {
            if (m_acs_dic.ContainsKey(i) == false)
            {
                ActionCateoryStatus acs = new ActionCateoryStatus(true);
                m_acs_dic.Add(i, acs);
            }
        }
    }


    /// <summary>
    /// The list is filtered first, so m_action_num counts only the shown actions. m_action_status
    /// is a bitmask: OPER_ACT if any action has an operate button, RETURN_ACT if any has a
    /// call-back button, both possible, and 0 when neither applies.
    /// </summary>
    private void AddActionCateoryStatusInfo(int cateory, ref ActionCateoryStatus acs)
    {
        acs.m_cateory = cateory;
        acs.m_action_list = GetFilterActionList(acs.m_action_list);
        acs.m_action_num = acs.m_action_list.Count;
        acs.m_action_status = 0;
        foreach (ActionDetail action_detail in acs.m_action_list)
        {
            if (ActionModel.GetActionButtonType(action_detail) == (int)ACTION_LIST_BUTTON_TYPE.OPER)
            {
                acs.m_action_status = acs.m_action_status | (int)ACTION_ACTION_STATUS.OPER_ACT;
            }
            else if (ActionModel.GetActionButtonType(action_detail) == (int)ACTION_LIST_BUTTON_TYPE.CALL_BACK)
            {
                acs.m_action_status = acs.m_action_status | (int)ACTION_ACTION_STATUS.RETURN_ACT;
            }
        }
    }

    /// <summary>
    /// Sorts by descending action id. For example, ids 3, 7 and 5 come out as 7, 5, 3.
    /// </summary>
    private int SortAction(ActionDetail x, ActionDetail y)
    {
        int ret = y.m_action_id.CompareTo(x.m_action_id);
        return ret;
    }

    /// <summary>
    /// Keeps only the action types shown on the HUD. A rally march in the reinforce state is
    /// replaced by its rally's main action when one is found, that is, when the id is not
    /// INVALID_ACTION_ID, so the entry stands for the rally as a whole.
    /// </summary>
    private List<ActionDetail> GetFilterActionList(List<ActionDetail> ad_list)
    {
        List<ActionDetail> ret = new List<ActionDetail>();
        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionDetail action_detail = ad_list[i];
            if (NeedShowInMainUiwindow(action_detail))
            {
                if (IsRallyReinforceAction(action_detail))
                {
                    ActionDetail ad = RallyWarModel.GetRallyMainActionForReinforce(action_detail.m_action_id);
                    if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
                    {
                        action_detail = ad;
                    }
                }
                ret.Add(action_detail);
            }
        }
        return ret;
    }

    private bool IsRallyReinforceAction(ActionDetail ad)
    {
        // Matches a rally march only when its status equals 8.
        return ad.m_action_type == (int)ACTION_TYPE.MARCH_RALLY && ad.m_action_status == 8;
    }

    private bool NeedShowInMainUiwindow(ActionDetail ad)
    {
        // Whitelist of HUD action types, plus any march type except MARCH_TRAIN. MARCH_TRAIN is
        // excluded even when IsMarchType accepts it.
        int action_type = ad.m_action_type;
        return
            ActionType.TRAIN == action_type
            || ActionType.BUILD == action_type
            || ActionType.REVOLT == action_type
            || ActionType.TRAIN_CHARIOT == action_type
            || ActionType.MARCH_ATTACK == action_type
            || ActionType.MARCH_REINFORCE == action_type
            || ActionType.MARCH_ACCEPT == action_type
            || ActionType.MARCH_SCOUTING == action_type
            || ActionType.MARCH_RECLAIM == action_type
            || ActionType.STRONG_HOLD_COLLECT == action_type
            || (ActionModel.IsMarchType(action_type) && action_type != ActionType.MARCH_TRAIN);
    }
    #endregion

    #region free speedup
    IEnumerator action_free_type(Hashtable hash_param)
    {
        ClearParam(hash_param);
        // The action id is encoded in the name of the button's parent. The first parameter parsed
        // from that name is the id, and a failed TryParse leaves it at 0.
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);
        ActionDetail action_detail = ActionModel.GetActionDetail(id, 4);

        MdNetParam param = ActionModel.RequestFreeSpeedUp(id);
        AddParam(hash_param, "action_id", id);
		AddParam(hash_param, "button", hash_param["button"]);
		AddParam(hash_param, "request_step", 0);
        // The view gets "request_step" 0 before the request goes out. The async request then waits
        // 0.9 s and calls action_refresh_progress_status when it finishes.
        RenderView(hash_param);
		param.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(param, "Main", BUTTON_TYPE.MAIN_FREE, (Transform)hash_param["button"], string.Empty, null, MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
        yield break;
    }

    IEnumerator action_speed_up_type(Hashtable hash_param)
    {
        ClearParam(hash_param);
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        // Parses the action id the same way as the free speed-up button, but only opens the
        // SpeedUp window with that id. No request is sent from here.
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);

        Hashtable hash = new Hashtable();
        hash.Add("action_id", id);
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash);
        yield return false;
    }

    IEnumerator action_help_type(Hashtable hash_param)
    {
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);
        // Builds the alliance self-help request for the action. As with the free speed-up, the
        // step-0 render comes before the async request, whose callback refreshes the progress
        // list.
        MdNetParam param = AllianceModel.RequestHelpSelf(id);
        AddParam(hash_param, "action_id", id);
        AddParam(hash_param, "button", hash_param["button"]);
		AddParam(hash_param, "request_step", 0);
		RenderView(hash_param);
		param.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(param, "Main", BUTTON_TYPE.MAIN_HELP, (Transform)hash_param["button"], string.Empty, null, MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
        yield return false;
    }

    /// <summary>
    /// Only shows the recall confirmation for the row. The recall request itself is sent by
    /// action_confirm_type.
    /// </summary>
    IEnumerator action_recall_type(Hashtable hash_param)
    {
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);
        AddParam(hash_param, "action_id", id);
        AddParam(hash_param, "item_tran", trans);
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_confirm_type(Hashtable hash_param)
    {
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);

        // Renders twice: first the row transform and id, then the button and step 0 once the
        // recall request has been built. The async request starts only after both renders.
        ClearParam(hash_param);
        AddParam(hash_param, "item_tran", trans);
        AddParam(hash_param, "action_id", id);
        RenderView(hash_param);
        MdNetParam param = ActionModel.RequestReCall(id, -1, 0, 0);
        AddParam(hash_param, "button", hash_param["button"]);
		AddParam(hash_param, "request_step", 0);
		RenderView(hash_param);
		param.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(param, "Main", BUTTON_TYPE.MAIN_CONFIRM, (Transform)hash_param["button"], string.Empty, null, MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
        yield break;
    }

    IEnumerator action_reset_btn(Hashtable map)
    {
        // Answers the ASY_REQ_PREFIX listener by rebuilding the progress list through its usual
        // action.
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
        yield break;
    }

    IEnumerator action_view_type(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);

        // Looks for a rally main action for this id, and then for one where the id is a
        // reinforcement. If either is found, it opens the RallyWar info page. Otherwise it closes
        // all windows and shows TroopPop for the plain action.
        ActionDetail main_action = RallyWarModel.GetRallyMainAction(id);
        if (main_action.m_action_id == ActionDetail.INVALID_ACTION_ID) // 联盟集合起点
        {
            main_action = RallyWarModel.GetRallyMainActionForReinforce(id, (int)RALLY_WAR_PAGE.REINFORCE_LIST);
        }
        if (main_action.m_action_id != ActionDetail.INVALID_ACTION_ID) // 联盟战起点
        {
            hash.Add("main_action_id", main_action.m_action_id);
            hash.Add("page_state", (int)RALLY_WAR_PAGE.INFO);
            hash.Add("open_main", true);
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), hash);
        }
        else
        {
            main_action = ActionModel.GetActionDetail(id, 4);
            MdUtil.CloseAllWindow();
            Hashtable hash_map = new Hashtable();
            hash_map.Add("action", main_action);
            MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_open"), hash_map);
        }
        yield return false;
    }

    IEnumerator action_view_fighting_type(Hashtable hash_param)
    {
        Transform trans = (Transform)hash_param["button"];
        trans = trans.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        long id;
        long.TryParse(str_list[0], out id);

        ActionDetail action = ActionModel.GetActionDetail(id, 4);
        // Both branches jump to the action's server and target coordinates. They differ only in
        // the final flag, which is false for fake-status marches. The target is then selected as
        // the centre child.
        if (ActionModel.IsMarchFakeStatus(action.m_action_status))
        {
            MdUtil.SwitchToWorldMap(action.m_svr_id, action.m_target_crood.m_x, action.m_target_crood.m_y, false, false);
        }
        else
        {
            MdUtil.SwitchToWorldMap(action.m_svr_id, action.m_target_crood.m_x, action.m_target_crood.m_y, false, true);
        }
        MdUtil.SelectCenterChild(action.m_target_crood);
        yield return false;
    }

    #endregion

    #region upgrade start
    IEnumerator action_build_start_btn(Hashtable hash_param)
    {
        HandleStartProgress((int)ACTION_CATEGORY.BUILD);
        yield return false;
    }

    IEnumerator action_train_start_btn(Hashtable hash_param)
    {
        HandleStartProgress((int)ACTION_CATEGORY.TRAIN);
        yield return false;
    }

    /// <summary>
    /// MainModel decides which message to broadcast for the category. An empty action name means
    /// nothing is sent.
    /// </summary>
    private void HandleStartProgress(int cateory)
    {
        ActionParam action_param = MainModel.GetStartActionParam(cateory);
        if (!string.IsNullOrEmpty(action_param.m_action_name))
        {
            MsgManager.Broadcast(action_param.m_action_name, action_param.m_action_param);
        }
    }
    #endregion

    IEnumerator action_my_city_locate_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        AddParam(hash_param, "cur_coord", CityModel.GetCurrCoord());
        RenderView(hash_param);
        yield return false;
    }

    IEnumerator action_distance_arrow(Hashtable hash_param)
    {
        // In the world map it jumps to and selects the player's own city. In the kingdom map it
        // jumps to the current tile on the server map. Any other scene only re-renders.
        if (m_cur_scene == (int)MainScene.world_map)
        {
            Coord cur_coord = CityModel.GetCurrCoord();
            MdUtil.SwitchToWorldMap(cur_coord.m_x, cur_coord.m_y, false, false, false);
            MdUtil.SelectCenterChild(cur_coord);
            MdUtil.CloseOtherMapWindow(null);
        }
        else if (m_cur_scene == (int)MainScene.kindom_map)
        {
            Coord cur_coord = ServerModel.GetCurrTile().m_tile_coord;
            MdUtil.SwitchToServerMap(cur_coord.m_x, cur_coord.m_y);
        }
        RenderView(hash_param);
        yield break;
    }

    #region idfa ad
    IEnumerator action_idfa_ad_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        Application.OpenURL(Uri.EscapeUriString("http://itunes.apple.com/app/idYOUR_APP_ID"));
        RenderView(hash_param);
        yield break;
    }
    #endregion

    IEnumerator action_hero_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Lord", "action_open"), null);
        yield return false;
    }

    IEnumerator action_vip_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("page_status", VIP_PAGE.VIP_MAIN_PAGE);
        MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open"), param);
        yield return false;
    }

    IEnumerator action_bookmark_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        bool re_pos = true;
        // re_pos is true on the first call and whenever the Bookmark window's transform is not
        // found. It is false only on later calls while that window already exists.
        if (is_first == true)
        {
            re_pos = true;
            is_first = false;
        }
        else if (WindowManager.GetPluginTrans("Bookmark") != null)
        {
            re_pos = false;
        }
        param.Add("re_pos", re_pos);
        MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_open"), param);
        yield return false;
    }

    IEnumerator action_main_help_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("status", 1); // 0：我的联盟 1：求援记录
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), param);
        yield break;
    }

    #region Icon btn actions
    IEnumerator action_gems_info_root(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());
        yield break;
    }

    IEnumerator action_force_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), new Hashtable());
        yield break;
    }
    #endregion

    #region second queue
    IEnumerator action_guide_begin(Hashtable map)
    {
        // A starting guide collapses the action list through the fold action, so the list shows in
        // its folded state.
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_fold_btn"), null);
        RenderView(map);
        yield break;
    }

    IEnumerator action_building_queue_status(Hashtable map)
    {
        // The maximum and current counts are queried with the same argument, so the view can
        // compare them directly.
        int max_num = BuildingModel.GetMaxBuildingNum(2);
        int cur_num = BuildingModel.GetCurBuildingNum(2, true);
        AddParam(map, "max_num", max_num);
        AddParam(map, "cur_num", cur_num);
        RenderView(map);
        yield break;
    }

    IEnumerator action_first_queue_btn(Hashtable map)
    {
        // The guide click sound plays only while a guide window is active. CreateBuilding opens in
        // either case.
        if (WindowManager.GetAtive("QuestGuide") || WindowManager.GetAtive("NewHandGuide"))
        {
            MusicManager.Play(Enum_Music.Click_Guide_NewPlayer.ToString(), true);
        }
        Hashtable hash_param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("CreateBuilding", "action_open"), hash_param);
        RenderView(map);
        yield break;
    }

    IEnumerator action_max_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_normal_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    #endregion

    #region rate
    IEnumerator action_update_rate(Hashtable hash_param)
    {
        // Instead of opening Rate directly, it queues Rate with the pop window model at display
        // order 10, gated by MdUtil.IsOnlyMainSceneOpen.
        PopWindowItem pwi = new PopWindowItem();
        Hashtable param = new Hashtable();

        pwi.m_param = param;
        pwi.m_plugin_name = "Rate";
        pwi.m_display_order = 10;
        pwi.m_can_pop = MdUtil.IsOnlyMainSceneOpen;
        PopWindowModel.AddPopWindowItem(pwi);
        yield break;
    }
    #endregion

    #region broadcast update
    IEnumerator action_medium_broadcast_update(Hashtable hash_param)
    {
        // Both broadcast handlers listen to the same event. The medium one renders after 0.5 s and
        // the senior one after 0.6 s, so their renders never happen in the same frame.
        yield return new WaitForSeconds(0.5f); // 先等News面板关闭
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_senior_broadcast_update(Hashtable hash_param)
    {
        yield return new WaitForSeconds(0.6f); // 先等News面板关闭
        // Sets the BroadcastModel receive flag before rendering, after the same kind of wait the
        // medium handler uses.
        BroadcastModel.broatcast_receive = true;
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_senior_broadcast_bg(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_medium_broadcast_bg(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    #endregion

    #region bounty update

    private IEnumerator action_svr_bounty_update(Hashtable hash_param)
    {
        // Sends the bounty availability and the next refresh time together, so the view can show
        // the icon and its countdown from one message.
        bool has_bounty = BountyModel.HasBounty();
        long next_refresh_time = BountyModel.GetNextRefreshTime();


        AddParam(hash_param, "has_bounty", has_bounty);
        AddParam(hash_param, "next_refresh_time", next_refresh_time);
        RenderView(hash_param);

        yield break;
    }
    #endregion

    #region theme highlands open update

    private IEnumerator action_svr_theme_event_update(Hashtable hash_param)
    {

        // Three separate event lists feed this handler, so an update to any one of them refreshes
        // the solo, alliance and kingdom-event statuses together, along with whether the theme
        // highlands building exists.
        ThemeEventStatusDetail solo_status = ThemeEventModel.GetThemeEventStatus((int)THMEM_EVENT_TYPE.THEME_EVENT);
        ThemeEventStatusDetail alliance_status = ThemeEventModel.GetThemeEventStatus((int)THMEM_EVENT_TYPE.THEME_AL_EVENT);
        ThemeEventStatusDetail kvk_status = ThemeEventModel.GetThemeEventStatus((int)THMEM_EVENT_TYPE.KVK_EVENT);
        bool has_building = BuildingModel.HasBuilding((int)BuildingType.THEME_HIGHLANDS);

        AddParam(hash_param, "has_building", has_building);
        AddParam(hash_param, "status_detail", solo_status);
        AddParam(hash_param, "alliance_status_detail", alliance_status);
        AddParam(hash_param, "kvk_status_detail", kvk_status);
        RenderView(hash_param);

        yield break;
    }

    private IEnumerator action_theme_event_btn(Hashtable hash_param)
    {
        // Passes the clicked button on as "button_click", so the view can tell which theme event
        // button was pressed.
        Transform button = (Transform)hash_param["button"];
        AddParam(hash_param, "button_click", button);
        RenderView(hash_param);

        yield break;
    }
    #endregion

    #region blog
    IEnumerator action_bounty_info_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_open"), param);

        yield break;
    }

    #endregion

    #region point exchange

    IEnumerator action_play_resource_anim(Hashtable hash_param)
    {
        // Both values are read before ClearParam. The casts throw if "reward" or "gem" is missing
        // or has another type.
        Reward reward = (Reward)hash_param["reward"];
        int gem = (int)hash_param["gem"];
        ClearParam(hash_param);
        AddParam(hash_param, "gem", gem);
        AddParam(hash_param, "reward", reward);
        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_blog_btn(Hashtable hash_param)
    {

        Hashtable param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("WebPageBlog", "action_open"), param);
        yield break;
    }

    IEnumerator action_svr_blog_time_update(Hashtable hash_param)
    {
        // The unread blog count is shown together with the main-scene flag, as with the mystery
        // gift.
        int unread_num = MoreModel.GetBlogUnReadNum();
        AddParam(hash_param, "main_scene", m_cur_scene == (int)MainScene.main); // show in main scene
        AddParam(hash_param, "unread_num", unread_num);
        RenderView(hash_param);
        yield break;
    }

    #endregion

    #region alliance, theme event refresh
    IEnumerator action_refresh_theme_btn_status(Hashtable hash_param)
    {
        // Registered for the join-alliance event, and only re-renders with whatever parameters the
        // message carries.
        RenderView(hash_param);
        yield break;
    }
    #endregion
}
