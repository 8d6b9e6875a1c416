/*
 * Runs the main menu bar window. It keeps the bar drawn above full-screen windows, keeps its badge
 * counts current, and routes its buttons to other plugins. action_init subscribes the handlers
 * below to data and window messages; each handler is a coroutine that puts values into its
 * Hashtable and passes it to RenderView. Two pieces of state are shared: m_is_open, set by
 * action_open and action_close, and the static s_full_window_list. action_other_view_open fills
 * that list and action_other_view_close reads it, so a window must first be recorded on opening
 * before its closing has any effect. Button handlers mostly close other windows and broadcast an
 * open message to the target plugin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMetroCtl : WindowBaseCtl
{
        public static void Init()
        {
        }

        /// <summary>
        /// Set to true only after the base open and RenderView finish, and to false after close;
        /// the other-view handlers check it so they broadcast action_open only while the bar is
        /// hidden.
        /// </summary>
        bool m_is_open = false;

        IEnumerator action_init(Hashtable hash_param)
        {
            // The base initialisation must finish before any listener is added, so no message can
            // reach a handler before the window is set up.
            yield return StartCoroutine(base.action_init(hash_param));

            MsgManager.AddListener(MsgHelper.Action("data", "action_svr_login_update"), MsgHelper.Action("MainMetro", "action_update_icon_status"), false);
            MsgManager.AddListener(MsgHelper.Action("data", "action_update_mail_count"), MsgHelper.Action("MainMetro", "action_refresh_mail_count"), false);
            MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_statue_update"), MsgHelper.Action("MainMetro", "action_refresh_alliance_count"), false);
            MsgManager.AddListener(MsgHelper.Action("refresh", "action_menu_window_closed"), MsgHelper.Action("MainMetro", "action_menu_btn_unselected"), false);
            MsgManager.AddListener(MsgHelper.Action("refresh", "action_menu_window_open"), MsgHelper.Action("MainMetro", "action_menu_btn_selected"), false);
            MsgManager.AddListener(MsgHelper.Action("data", "action_svr_blog_time_update"), MsgHelper.Action("MainMetro", "action_refresh_blog_count"), false);
            //全屏弹窗关闭，主界面呼出
            MsgManager.AddListener("window_action_open:begin", MsgHelper.Action("MainMetro", "action_other_view_open"), true);
            MsgManager.AddListener("window_action_open:end", MsgHelper.Action("MainMetro", "action_other_view_open"), true);
            MsgManager.AddListener("window_action_close:begin", MsgHelper.Action("MainMetro", "action_other_view_close"), true);
        }

        //仅记录全屏界面数据
        static List<string> s_full_window_list = new List<string>();
        //全全屏弹窗开启，主界面现身呼出
        public IEnumerator action_other_view_open(Hashtable hash_param)
        {
            // The message must carry a Transform under "trans"; any other value makes this cast
            // throw.
            Transform window_trans = (Transform)hash_param["trans"];
            
            bool need_adjust_window = WindowManager.NeedAdjustOffsetUpWindow(window_trans);
            // Only windows that pass both checks are tracked and can change the bar's depth.
            if (need_adjust_window && UiUtil.IsFullScreenWindow(window_trans))
            {
                if (!s_full_window_list.Contains(window_trans.name))
                {
                    s_full_window_list.Add(window_trans.name);
                }

                if (!m_is_open)
                {
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"));
                }
                
                WindowBaseView new_view = window_trans.GetComponent<WindowBaseView>();
                int depth = new_view.m_camera_obj.m_camera_depth;
                // A camera depth above 500 is brought down to 100 and written back to the new
                // window. For example, 520 becomes 100, and the bar target is then 100 +
                // WINDOW_DEPTH - 1.
                if (depth > 500)  //UI那边设深度的时候上面有500的值
                {
                    depth = 100;
                    new_view.window_depth = depth;
                }
                // The bar's target depth is the window's camera depth plus WINDOW_DEPTH - 1; for
                // example, a camera depth of 30 gives 29 + WINDOW_DEPTH.
                depth += UICameraManeger.WINDOW_DEPTH - 1;

                WindowBaseView cur_view = transform.GetComponent<WindowBaseView>();
                // Depth is only raised here; it is lowered only by the close handler. The
                // stay-scene status is broadcast only when a raise actually happens.
                if (cur_view.window_depth < depth)
                {
                    cur_view.window_depth = depth;
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_stay_scene_status"), new Hashtable());
                }
            }

            yield break;
        }

        //全屏弹窗关闭，主界面隐藏
        public IEnumerator action_other_view_close(Hashtable hash_param)
        {
            // In DragonScene, window closings are ignored entirely.
            if (SceneManager.GetCurScene() == "DragonScene")
            {
                yield break;
            }

            Transform window_trans = (Transform)hash_param["trans"];
            // Ignores the closing of this bar's own window, found by removing the WINDOW_END
            // suffix from the name and comparing with m_cur_plugin.
            if(window_trans.name.Replace(WindowManager.WINDOW_END, string.Empty) == m_cur_plugin)
            {
                yield break;
            }

            // Only windows recorded by the open handler change anything here.
            if (!s_full_window_list.Contains(window_trans.name))
            {
                yield break;
            }

            if (MainModel.IsWorldMaxStatus() && SceneManager.GetCurScene() == "WorldMap")
            {
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_normal_btn"));
            }
            
            if (!m_is_open)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"));
            }

            // Polls once per frame until the closing window is destroyed or inactive, so the depth
            // scan below no longer counts it.
            while (window_trans != null && window_trans.gameObject.activeSelf)
            {
                yield return new WaitForEndOfFrame();
            }

            List<Transform> window_list = WindowManager.GetAllWindow();
            int max_depth = 0;
            // Takes the highest camera depth among active tracked windows. Inactive or untracked
            // windows are skipped.
            foreach(Transform window in window_list)
            {
                if(!window.gameObject.activeSelf)
                {
                    continue;
                }

                if(!s_full_window_list.Contains(window.name))
                {
                    continue;
                }

                WindowBaseView view = window.GetComponent<WindowBaseView>();
                max_depth = Mathf.Max(max_depth, view.m_camera_obj.m_camera_depth);
            }

            // If a tracked window remains, the bar uses the same depth formula as the open
            // handler. Otherwise it falls to depth 4, and the switch-scene status is broadcast
            // with an empty table.
            if (max_depth > 0)
            {
                max_depth += UICameraManeger.WINDOW_DEPTH - 1;
                
            }
            else
            {
                max_depth = 4;
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_update_switch_scene_status"), new Hashtable());
            }

            WindowBaseView cur_view = transform.GetComponent<WindowBaseView>();
            cur_view.window_depth = max_depth;
        }

        public override IEnumerator action_open(Hashtable hash_param)
        {
            // m_is_open becomes true only after the base open and RenderView complete, so an open
            // message arriving before then still sees the bar as closed.
            yield return StartCoroutine(base.action_open(hash_param));
            RenderView(hash_param);
            m_is_open = true;
        }

        

        public override IEnumerator action_close(Hashtable hash_param)
        {
            yield return StartCoroutine(base.action_close(hash_param));
            RenderView(hash_param);
            m_is_open = false;
        }

        //切换菜单，之前的取消选中
        public IEnumerator action_menu_btn_unselected(Hashtable hash_param)
        {
            // The message carries btn_type as an int; it is cast to MENU_TYPE and written back so
            // RenderView receives the enum. A missing key or a non-int value makes the cast throw.
            menuItem.MENU_TYPE type = (menuItem.MENU_TYPE)((int)hash_param["btn_type"]);

            AddParam(hash_param, "btn_type", type);
            RenderView(hash_param);
            yield break;
        }

        //切换菜单，选中新菜单
        public IEnumerator action_menu_btn_selected(Hashtable hash_param)
        {
            // Same conversion as the unselected handler; only the subscribed message differs.
            menuItem.MENU_TYPE type = (menuItem.MENU_TYPE)((int)hash_param["btn_type"]);

            AddParam(hash_param, "btn_type", type);
            RenderView(hash_param);
            yield break;
        }

        IEnumerator action_update_icon_status(Hashtable map)
        {
            // Waits 0.2 seconds by default; a caller can pass need_wait false to render at once.
            bool need_wait = true;
            if(map.ContainsKey("need_wait"))
            {
                need_wait = (bool)map["need_wait"];
            }
            if(need_wait)
            {
                yield return new WaitForSeconds(0.2f);
            }

            //任务
            bool has_claimd_quest = false;
            TimeQuest time_quest = new TimeQuest();
            TimeQuestList time_quest_list = new TimeQuestList();
            // The quest types are checked in this order. The loop stops at the first type that has
            // finished quests, or whose first waiting-to-start quest finishes automatically.
            ETIMEQUESTTYPE[] quest_type_array = {
                                                        ETIMEQUESTTYPE.EN_TIME_QUEST_TYPE_DAILY,
                                                        ETIMEQUESTTYPE.EN_TIME_QUEST_TYPE_ALLIANCE,
                                                        ETIMEQUESTTYPE.EN_TIME_QUEST_TYPE_VIP,
                                                };

            foreach (var quest_type in quest_type_array)
            {	
                time_quest = QuestModel.GetTimeQuest((int)quest_type);
                time_quest_list = time_quest.m_time_quest_list;

			    if (time_quest_list.m_finish_list.Count > 0)
			    {
				    has_claimd_quest = true;
                    break;
			    }
			    else if (time_quest_list.m_waitstart_list.Count > 0)
			    {
				    if (time_quest_list.m_waitstart_list[0].m_is_auto_finish)
				    {
                        has_claimd_quest = true;
                        break;
				    }
			    }
            }

		    // Checked whatever the loop found, so a claimable quest sets the flag even when no
		    // timed quest did.
		    if (QuestModel.HasClaimQuest())
		    {
                has_claimd_quest = true;
		    }

			AddParam(map, "has_claimd_quest", has_claimd_quest);

            int can_start_quest = QuestModel.GetCanStartQuestCount();
            AddParam(map, "can_start_quest", can_start_quest);

            bool can_collect_quest = QuestModel.HasCollectQuest();
            AddParam(map, "can_collect_quest", can_collect_quest);

            // 铁匠铺
            int item_count = ItemModel.GetChestNum();
            // The chest count is passed on as is; any badge logic for it lives in the view.
            AddParam(map, "item_count", item_count);

            //联盟
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_alliance_count"), new Hashtable());

            //邮件
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_refresh_mail_count"), new Hashtable());

            RenderView(map);
            yield break;
        }

        IEnumerator action_refresh_alliance_count(Hashtable hash_param)
        {
            // Clears the incoming table first, so no key from the sender reaches RenderView with
            // the alliance values.
            ClearParam(hash_param);
            bool has_join_al = AllianceModel.HasJoin();

            AddParam(hash_param, "has_join_al", has_join_al);
            if (has_join_al)
            {
                AllianceDetail self_alliance = AllianceModel.GetSelfAlliance();
                // The badge count is the sum of six counters. For example, help 2, wall 1, apply
                // 0, gift 3, war 1 and assistance 0 give 7, and has_gift is true.
                int count = self_alliance.m_can_help_num + self_alliance.m_msg_wall_num + self_alliance.m_apply_num
                    + self_alliance.m_gift_num + RallyWarModel.GetCurWarNum() + self_alliance.m_assistance_num;

                AddParam(hash_param, "al_count", count);
                AddParam(hash_param, "has_gift", self_alliance.m_gift_num > 0);
            }
            RenderView(hash_param);
            yield break;
        }

        IEnumerator action_refresh_mail_count(Hashtable hash_param)
        {
            ClearParam(hash_param);

            // Both UpdateStatus calls run before the check, so both mail and report status are
            // refreshed even when the first already reports new items.
            bool has_new_unread_mail = MailModel.UpdateStatus();
            bool has_new_unread_report = ReportModel.UpdateStatus();
            if (has_new_unread_mail || has_new_unread_report)
            {
                // On new unread items, waits 0.5 seconds and then polls every 0.1 seconds until
                // only the main scene is open before playing the alert. The badge render below is
                // held back for the same time.
                yield return new WaitForSeconds(0.5f);
                while (!WindowManager.IsOnlyMainSceneOpen())
                {
                    yield return new WaitForSeconds(0.1f);
                }
                MusicManager.Play(Enum_Music.Mail_Alert.ToString(), false, 1.3f, false);
            }

            // The badge shows unread mail plus unread reports; for example, 3 mails and 2 reports
            // give 5.
            int mail_count = MailModel.GetUnreadMailNum();
            mail_count += ReportModel.GetUnreadReportNum();
            AddParam(hash_param, "mail_count", mail_count);
            RenderView(hash_param);

            yield break;
        }

        //铁匠铺
        public IEnumerator action_main_items_btn(Hashtable hash_param)
        {
            MusicManager.Play(Enum_Music.Click_Menu.ToString());

            // If Shop is not already the only open window, every other window is closed and Shop
            // is opened. If it is, Shop is only told to return to its list.
            if (!WindowManager.IsOnlyOpenWithWindow("Shop_uiwindow"))
            {
                MdUtil.CloseAllWindow("Shop_uiwindow");
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_open"), new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_detail_back_to_list"), new Hashtable());
            }


            RenderView(hash_param);
            yield break;
        }

        public IEnumerator action_main_quests_btn(Hashtable hash_param)
        {
            MusicManager.Play(Enum_Music.Click_Menu.ToString());

            // Same pattern as the shop button: open Quest alone, or reset it if it is already the
            // only window.
            if (!WindowManager.IsOnlyOpenWithWindow("Quest_uiwindow"))
            {
                MdUtil.CloseAllWindow("Quest_uiwindow");
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_open"), new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_window_reset"), new Hashtable());
            }

            RenderView(hash_param);
            yield break;
        }

        //去联盟主界面
        public IEnumerator action_main_alliance_btn(Hashtable hash_param)
        {
            MusicManager.Play(Enum_Music.Click_Menu.ToString());
            // The newcomer quit tip takes priority over opening any alliance window; its data is
            // reset once it has been shown.
            if(PopTipsCtl.HasNewhandAllianceQuitTipsWithClick())
            {
                Hashtable hash = new Hashtable();
                MsgManager.Broadcast(MsgHelper.Action("AllianceNewhandQuitTip", "action_open"), hash);
                PopTipsCtl.ResetShowNewhandQuitTipsData();
            }
            else if (AllianceModel.HasJoin())
            {
                // Members get the Alliance window on page 0 after other windows are closed. If it
                // is already the only window, it is opened again with an empty table.
                if (!WindowManager.IsOnlyOpenWithWindow("Alliance_uiwindow"))
                {
                    Hashtable hash = new Hashtable();
                    hash.Add("page_status", 0);
                    MdUtil.CloseAllWindow("Alliance_uiwindow");
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
                }
                else
                {
                    Hashtable param = new Hashtable();
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), param);
                }
            }
            else
            {
                if (!WindowManager.IsOnlyOpenWithWindow("AllianceRecommend_uiwindow"))
                {
                    MdUtil.CloseAllWindow("AllianceRecommend_uiwindow");
                    Hashtable hash = new Hashtable();
                    // open_al_join false is added only while AllianceRecommend is active;
                    // otherwise the key is left out.
                    if(WindowManager.GetAtive("AllianceRecommend"))
                    {
                        hash.Add("open_al_join", false);
                    }
                    hash.Add("page_status", 0);
                    hash.Add("pageRecommand_status", 0);
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
                }
                else
                {
                    Hashtable hash = new Hashtable();
                    hash.Add("open_al_join", false);
                    hash.Add("page_status", 0);
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
                }
            }

            RenderView(hash_param);
            yield break;
        }

        public IEnumerator action_main_mail_btn(Hashtable hash_param)
        {
            MusicManager.Play(Enum_Music.Click_Menu.ToString());

            if (!WindowManager.IsOnlyOpenWithWindow("Mail_uiwindow"))
            {
                Hashtable map = new Hashtable();

                // If a mail detail, mail list or mail write view is open over Mail without a
                // report, Mail switches to its mail tab without updating or repositioning.
                if ((IsWindowActive("MailDetail") || IsWindowActive("MailListInfo")
                    || (IsWindowActive("MailWrite") && !IsWindowActive("Report"))) 
                    && IsWindowActive("Mail"))
                {
                    map.Add("need_update", false);
                    map.Add("re_pos", false);
                    MdUtil.CloseAllWindow("Mail_uiwindow");
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);
                }
                else if ((IsWindowActive("Report") || IsWindowActive("MailWrite")) 
                    && IsWindowActive("Mail"))
                {
                    MdUtil.CloseAllWindow("Mail_uiwindow");
                    map.Add("status", 1);
                    map.Add("re_pos", false);
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), map);
                }
                else
                {
                    MdUtil.CloseAllWindow("Mail_uiwindow");
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_open"), new Hashtable());
                }
                
            }
            RenderView(hash_param);
            yield break;
        }

        /// <summary>
        /// Returns false when the plugin has no live controller. This uses Unity's bool check,
        /// which is also false for destroyed objects. Otherwise it returns the object's own
        /// activeSelf flag, not whether it is active in the hierarchy.
        /// </summary>
        bool IsWindowActive(string window_name)
        {
            Plugin plugin = PluginManager.GetPlugin(window_name);
            MonoBehaviour ctl = (MonoBehaviour)plugin.GetController(false);
            if (!ctl)
            {
                return false;
            }
            return ctl.gameObject.activeSelf;
        }

        //点更多
        public IEnumerator action_main_more_btn(Hashtable hash_param)
        {
            MusicManager.Play(Enum_Music.Click_Menu.ToString());

            // Nothing is broadcast when More is already the only open window; the bar still
            // re-renders.
            if (!WindowManager.IsOnlyOpenWithWindow("More_uiwindow"))
            {
                MdUtil.CloseAllWindow("More_uiwindow");
                MsgManager.Broadcast(MsgHelper.Action("More", "action_open"), new Hashtable());
            }

            RenderView(hash_param);
            yield break;
        }
        
        //去世界
        public IEnumerator action_world_map_btn(Hashtable hash_param)
        {
            // The common click plays when the player is already on the world map; the map click
            // plays when switching from another scene.
            if (SceneManager.GetCurScene() == "WorldMap")
            {
                MusicManager.Play(Enum_Music.Click_Common.ToString());
            }
            else
            {
                MusicManager.Play(Enum_Music.Click_Map.ToString());
            }

            MdUtil.CloseAllWindow("");

            int server_id = UserData.GetServerId();
            // During the guide, the switch is made with the player's server id and city
            // coordinates, whatever map server is recorded.
            if (GuideModel.IsGuideing())
            {
                //新手引导中特殊处理
                MdUtil.SwitchToWorldMap(server_id, CityModel.GetCurrCoord().m_x, CityModel.GetCurrCoord().m_y, true, false);
            }
            else
            {
                int cur_map_server = MapModel.GetMapSvrId();
                // When the map shows another server, it is reset to the player's server and
                // centred on the city. Otherwise the switch uses its default call.
                if(cur_map_server != server_id)
                {
                    MapModel.SetMapSvrId(server_id);

                    Coord city_coord = CityModel.GetCurrCoord();
                    MdUtil.SwitchToWorldMap(city_coord.m_x, city_coord.m_y);
                }
                else
                {
                    MdUtil.SwitchToWorldMap();
                }
            }
            yield break;
        }

        //回国
        public IEnumerator action_main_scene_btn(Hashtable hash_param)
        {
            // Same sound rule as the world map button, keyed on FreeMap.
            if (SceneManager.GetCurScene() == "FreeMap")
            {
                MusicManager.Play(Enum_Music.Click_Common.ToString());
            }
            else
            {
                MusicManager.Play(Enum_Music.Click_Map.ToString());
            }
            MdUtil.CloseAllWindow("");
            MdUtil.SwitchToMainScene();

            RenderView(hash_param);
            yield break;
        }

        public IEnumerator action_server_map_btn(Hashtable hash_param)
        {
            // Same sound rule again, keyed on ServerMap.
            if (SceneManager.GetCurScene() == "ServerMap")
            {
                MusicManager.Play(Enum_Music.Click_Common.ToString());
            }
            else
            {
                MusicManager.Play(Enum_Music.Click_Map.ToString());
            }
            MdUtil.CloseAllWindow("");
            MdUtil.SwitchToServerMap();

            RenderView(hash_param);
            yield break;
        }

        //有全屏页面，主界面点击，保持原地不动
        public IEnumerator action_update_stay_scene_status(Hashtable hash_param)
        {
            RenderView(hash_param);
            yield break;
        }

        //无全屏页面，跳转主界面
        public IEnumerator action_update_switch_scene_status(Hashtable hash_param)
        {
            RenderView(hash_param);
            yield break;
        }

        /// <summary>
        /// Runs on the server's blog time update and renders the received table unchanged.
        /// </summary>
        public IEnumerator action_refresh_blog_count(Hashtable hash_param)
        {
            RenderView(hash_param);
            yield break;
        }
}
