/*
 * Shows the detail window for one building and keeps it current while it is open. view_init
 * registers the named UI nodes and builds two tab groups, one for the info panel and one for the
 * build-state panel, plus a vertical scrolling camera view. view_open,
 * view_building_detail_refresh and view_refresh_call_back all pass a BuildingDetail to
 * SetBuildingDetail, which stores it, sets the title and calls SetBuildingInfoDetail to choose
 * panels and fill their text. In the waiting, upgrading and deconstructing states a
 * once-per-second repeating invoke recomputes the remaining time from m_building_action. When that
 * time reaches zero it broadcasts a refresh or a close message to BuildingDetail.
 */
using System.Collections;
using UnityEngine;

public class BuildingDetailView : WindowBaseView
{  
    /// <summary>
    /// When this tween is present, it plays forward on open and backward on close; without it,
    /// close simply deactivates the window root.
    /// </summary>
    UIPlayTween m_play_tween = null;
    TabGroup m_base_info_tab_group = null;
    TabGroup m_building_tab_group = null;
    CameraView m_camera_view = null;

    /// <summary>
    /// Decides whether instant-build buttons are shown; it is set on each open from the optional
    /// canInstant key and defaults to true when that key is absent.
    /// </summary>
    bool m_can_instant = false;
    /// <summary>
    /// Set on each open from the is_building_area_max key; when true it takes precedence over every
    /// build status and selects the building-count-limit panel.
    /// </summary>
    bool m_is_building_area_max = false;
    Transform m_parent_trans = null;
    BuildingDetail m_building_detail;
    /// <summary>
    /// Action fetched in the wait, upgrade and deconstruct branches; the repeating timers read its
    /// end time and cost, so it has to be assigned before those timers are scheduled.
    /// </summary>
    ActionDetail m_building_action;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = this.m_trans.GetComponent<UIPlayTween>(); 

        // Registers the node names that later m_ui_container lookups rely on.
        m_ui_container.Prepare
            (
            	"info_root",
                "base_info_tab_root",
                "info_other_status_root",
                "info_max_level_status_root",
                "building_tab_root",
                "building_max_level_status_root",
                "require_info_root",
                "reward_info_root",
                "can_upgrade_status_root",
                "wait_upgrade_status_root",
                "in_upgrading_status_root",
                "deconstructing_status_root",
                "lack_resource_status_root",
                "lack_item_status_root",
                "lack_rely_status_root",
                "remove_tab_root",
                "remove_empty_status_root",
                "can_remove_status_root",
                "cannt_remove_status_root",
                "building_detail_scroll_view"
            );
        // SetTab is later called with one of these transforms to choose which panel each group
        // shows; the building group covers every status panel that SetBuildingInfoDetail can pick.
        m_base_info_tab_group = new TabGroup();
        m_base_info_tab_group.AddTab(m_ui_container["info_build_status_root"].transform);
        m_base_info_tab_group.AddTab(m_ui_container["info_other_status_root"].transform);
        m_building_tab_group = new TabGroup();
        m_building_tab_group.AddTab(m_ui_container["building_max_level_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["can_upgrade_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["wait_upgrade_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["in_upgrading_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["deconstructing_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["lack_resource_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["lack_item_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["lack_rely_status_root"].transform);
        m_building_tab_group.AddTab(m_ui_container["building_num_max_status_root"].transform);

        // The scroll view wraps the detail content, and UpdateView is called after each fill so
        // the scroll area matches the new content size.
        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["building_detail_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans,true);
        m_play_tween.Play(true);

        BuildingDetail bd = (BuildingDetail)map["building_detail"];
        // canInstant is optional, while is_building_area_max below is cast without a check, so
        // callers must always include that key.
        if (map.ContainsKey("canInstant"))
        {
            m_can_instant = (bool)map["canInstant"];
        }
        else
        {
            m_can_instant = true;
        }

        m_is_building_area_max = (bool)map["is_building_area_max"];
 

        SetBuildingDetail(bd);
        // The layout is updated only after the content has been filled, so the scroll view
        // measures the final widgets.
        m_camera_view.UpdateView();

        yield break;
    }

    void view_building_detail_refresh(Hashtable map)
    {
        BuildingDetail bd      = (BuildingDetail)map["building_detail"];
        // This handler needs a re_pos key, which it passes to UpdateView to control whether the
        // scroll position is reset.
        bool           b_repos = (bool)map["re_pos"];
        SetBuildingDetail(bd);
        m_camera_view.UpdateView(b_repos);
    }

    /// <summary>
    /// Refills the content but does not call UpdateView, so the scroll layout stays as it was.
    /// </summary>
    void view_refresh_call_back(Hashtable map)
    {
        BuildingDetail bd = (BuildingDetail)map["building_detail"];
        SetBuildingDetail(bd);
    }

    protected void SetBuildingDetail(BuildingDetail bd)
    {
        m_building_detail = bd;

        // The window title always follows the most recently set building.
        m_ui_container["full_screen_window_frame"]["window_title_desc"].text = bd.m_name;

        SetBuildingInfoDetail(bd);
    }

    void SetBuildingInfoDetail(BuildingDetail bd)
    {
        UITransform ut_temp = null;
        ut_temp = m_ui_container["base_info_tab_root"]["info_root"];
        ut_temp["building_img"].icon = bd.m_icon_name;

        BuildingAttribute ba = BuildingModel.GetBuildingAttribute(bd.m_id);
        // Buildings flagged as having no level, and type 1 buildings, hide the level bar entirely.
        if (ba.m_without_level == true || ba.m_type == 1)//未开启的特殊建筑
        {
            m_ui_container["base_info_tab_root"]["level_progress_bar"].active = false;
        }
        else
        {
            m_ui_container["base_info_tab_root"]["level_progress_bar"].active = true;
            // Level and top level are passed to label 8 joined with '&', and the slider shows
            // their ratio; for example, level 3 of 12 gives 0.25.
            m_ui_container["base_info_tab_root"]["level_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, bd.m_level.ToString() + '&' + bd.m_top_level.ToString());
            m_ui_container["base_info_tab_root"]["level_progress_bar"].sliderValue = (float)((bd.m_level*1.0)/(bd.m_top_level));
        }

        // The other-status info panel with unlock progress is used only for type 1 with no action
        // in progress; type 1 with an action still uses the build-status panel.
        if (bd.m_type == 1 && bd.m_action_id == ActionDetail.INVALID_ACTION_ID)//未开启的特殊建筑
        {           
            ut_temp = m_ui_container["info_other_status_root"];
            m_base_info_tab_group.SetTab(ut_temp.transform);
            ut_temp["building_level_desc"].text = DocmData.GetEscLabel(16014, bd.m_unblock_num.ToString()+'&'+bd.m_unblock_limit.ToString());
        }
        else //其他一切
        {
            ut_temp = m_ui_container["info_build_status_root"];
            m_base_info_tab_group.SetTab(ut_temp.transform);
        }

        // Button captions start as the upgrade labels, are replaced for type 1, and are replaced
        // by the build labels when the next level is 1.
        string str_build = DocmData.GetLabel(15002);
        string str_instant_build = DocmData.GetLabel(15003);
        if (bd.m_type == 1)
        {
            str_build = DocmData.GetLabel(79);//未开启的特殊建筑
            str_instant_build = DocmData.GetLabel(80);
        }
        else if (bd.m_next_level == 1)
        {
            str_build = DocmData.GetLabel(15020); //建设
            str_instant_build = DocmData.GetLabel(15021);//立即建设
        }
        
        // The description is shown by default; only the max-level branch below hides it.
        m_ui_container["building_desc_root"].active = true;
        // Panel choice has a fixed precedence: area limit first, then reached top level (for
        // non-type-1 buildings that are not deconstructing), and only then the build-status
        // switch.
        if (m_is_building_area_max == true)
        {
            ut_temp = m_ui_container["building_num_max_status_root"];
            m_building_tab_group.SetTab(ut_temp.transform);

            // Compares the highest owned efficiency-building level with the game maximum for that
            // function to choose between labels 31027 and 31026.
            if (BuildingModel.GetMaxLevelByFunction((int)BuildingFunction.EFFICIENCY) >= BuildingModel.GetGameMaxLvByFunction((int)BuildingFunction.EFFICIENCY))
            {
                m_ui_container["building_num_max_status_root"]["desc"].text = DocmData.GetLabel(31027);
            }
            else
            {
                DocmBaseData.Building db = default(DocmBaseData.Building);
                // If the config lookup fails, the numeric function id is used as the name, so
                // label 31026 still gets an argument.
                if (DocmData.TryBuildingById((int)BuildingFunction.EFFICIENCY, ref db) == false)
                {
                    db.name = ((int)BuildingFunction.EFFICIENCY).ToString();
                }
                m_ui_container["building_num_max_status_root"]["desc"].text = DocmData.GetEscLabel(31026, db.name);
            }   
        }
        else if (bd.m_type != 1 && bd.m_top_level == bd.m_level && bd.m_build_status != (int)(BUILD_STATUS.DECONSTRUCTING))
        {
            ut_temp = m_ui_container["building_max_level_status_root"];
            m_building_tab_group.SetTab(ut_temp.transform);
            m_ui_container["building_desc_root"].active = false;
        }
        else
        {
            int Time = DataUtil.GetFreeInstantTime();
            switch (bd.m_build_status)
            {
                case (int)(BUILD_STATUS.CAN_UPGRADE):
                    {
                        ut_temp = m_ui_container["can_upgrade_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);

                        ut_temp["upgrade_btn"].text = str_build;
                        // The upgrade button shows the current build time, and for non-type-1
                        // buildings the basic build time is also shown below it in
                        // bound_time_info_root.
                        ut_temp["upgrade_btn"]["time_info"].text = Util.SecToDHMS(bd.m_build_time);
                        DataUtil.SetBtnInnerInfo(ut_temp["upgrade_btn"]["time_info"].transform);
                        ut_temp["instant_btn"].active = m_can_instant;

                        if (m_can_instant)
                        {
                            ut_temp["instant_btn"].text = str_instant_build;
                            ut_temp["instant_btn"]["gem_info"].text = bd.m_building_gem_cost.ToString();
                            DataUtil.SetBtnInnerInfo(ut_temp["instant_btn"]["gem_info"].transform);
                        }
                        else
                        {
                            ut_temp["instant_btn"].active = false;
                        }

                        if (bd.m_type == 1)
                        {
                            ut_temp["bound_time_info_root"].active = false;//未开启的特殊建筑
                        }
                        else
                        {
                            ut_temp["bound_time_info_root"].active = true;
                            ut_temp["bound_time_info_root"]["basic_time_root"]["time_desc"].text = DocmData.GetLabel(15056) + "\n" + Util.SecToDHMS(bd.m_basic_build_time);
                        }
                    }
                    break;
                case (int)(BUILD_STATUS.WAIT):
                    {
                        ut_temp = m_ui_container["wait_upgrade_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                        ut_temp["fake_upgrade_btn"].text = str_build;
                        // This initial text is immediately overwritten by SetLackSlotTime with the
                        // time left on the action.
                        ut_temp["wait_time"].text = DocmData.GetLabel(15011) + "\n" + Util.SecToDHMS(bd.m_build_time);
                        ut_temp["instant_btn"].active = m_can_instant;
                        if (m_can_instant)
                        {                   
                            ut_temp["instant_btn"].text = str_instant_build;
                            ut_temp["instant_btn"]["gem_info"].text = bd.m_building_gem_cost.ToString();
                            DataUtil.SetBtnInnerInfo(ut_temp["instant_btn"]["gem_info"].transform);
                        }
                        else
                        {
                            ut_temp["instant_btn"].active = false;
                        }

                        // Must run before SetLackSlotTime, which reads this action's end time.
                        m_building_action = ActionModel.GetActionDetail(bd.m_action_id, (int)ActionType.EConstruct);

                        // Paints once right away, cancels any earlier repeat of the same method,
                        // and then schedules it every second, so repeated refreshes do not stack
                        // timers.
                        SetLackSlotTime();
                        CancelInvoke("UpdateLackSlotTime");
                        InvokeRepeating("UpdateLackSlotTime", 1, 1);
                    }
                    break;
                // Both lack statuses share one panel, and its instant button gets a caption but no
                // gem cost.
                case (int)BUILD_STATUS.LACK_RESOURCE:
                case (int)BUILD_STATUS.LACK_CONDITION:
                    {
                        ut_temp = m_ui_container["lack_resource_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                        
                        ut_temp["can_not_upgrade_btn"].text = str_build;

                        if (m_can_instant)
                        {
                            ut_temp["instant_btn"].active = true;
                            ut_temp["instant_btn"].text = str_instant_build;
                        }
                        else
                        {
                            ut_temp["instant_btn"].active = false;
                        }                   
                    }
                    break;
                case (int)(BUILD_STATUS.UPGRADING):
                    {
                        ut_temp = m_ui_container["in_upgrading_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                        // Upgrading and deconstructing both fetch the construct action and use
                        // SetConstructionTime for the first paint, each with its own repeating
                        // updater.
                        m_building_action = ActionModel.GetActionDetail(bd.m_action_id, (int)ActionType.EConstruct);

                        SetConstructionTime(ut_temp.transform);
                        CancelInvoke("UpdateUpgradingTime");
                        InvokeRepeating("UpdateUpgradingTime", 1, 1);
                    }
                    break;
                case (int)(BUILD_STATUS.DECONSTRUCTING):
                    {
                        ut_temp = m_ui_container["deconstructing_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                        m_building_action = ActionModel.GetActionDetail(bd.m_action_id, (int)ActionType.EConstruct);

                        SetConstructionTime(ut_temp.transform);
                        CancelInvoke("UpdateDeconstructingTime");
                        InvokeRepeating("UpdateDeconstructingTime", 1, 1);
                    }
                    break;
                case (int)BUILD_STATUS.LACK_ITEM:
                    {
                        ut_temp = m_ui_container["lack_item_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                    }
                    break;
                case (int)BUILD_STATUS.LACK_RELY:
                    {
                        ut_temp = m_ui_container["lack_rely_status_root"];
                        m_building_tab_group.SetTab(ut_temp.transform);
                        ut_temp["can_not_upgrade_btn"].text = str_build;
                        ut_temp["can_not_instant_btn"].text = str_instant_build;
                    }
                    break;
                 
                // Reuses the building-count-limit panel and sets label 16013 on its root.
                case (int)BUILD_STATUS.OVER_NUM_LIMIT:
                    {
                        ut_temp = m_ui_container["building_num_max_status_root"];
                        m_ui_container["building_num_max_status_root"].text = DocmData.GetLabel(16013);
                        m_building_tab_group.SetTab(ut_temp.transform);
                    }
                    break;
            }        
        }   

        
    
        // Requirement details are filled for every state before the vertical layout below is
        // applied.
        DataUtil.SetRequireDetail(bd, this.transform, false, m_ui_container["upgrade_pos_widget"].transform);

        // The layout stacks sections with a gap of 2. While upgrading, requirements are hidden and
        // rewards sit under the description. While deconstructing, both are hidden. Otherwise the
        // order is description, requirements, rewards.
        if (bd.m_build_status == (int)BUILD_STATUS.UPGRADING)
        {
            Util.SetActive(m_ui_container["require_info_root"].transform,false);
            UiUtil.SetWidgetUpDown(m_ui_container["building_desc_root"].transform, 
                m_ui_container["reward_info_root"].transform, 2f);
        }
        else if(bd.m_build_status == (int)BUILD_STATUS.DECONSTRUCTING)
        {
            Util.SetActive(m_ui_container["require_info_root"].transform,false);
            Util.SetActive(m_ui_container["reward_info_root"].transform,false);
        }
        else
        {
            UiUtil.SetWidgetUpDown(
            m_ui_container["building_desc_root"].transform,
            m_ui_container["require_info_root"].transform, 
            2.0f);

            UiUtil.SetWidgetUpDown(
                m_ui_container["require_info_root"].transform,
                m_ui_container["reward_info_root"].transform, 
                2.0f);
        }
    }

    /// <summary>
    /// Runs once a second from InvokeRepeating. It stops when the wait panel is inactive, and when
    /// the wait ends it stops and broadcasts action_building_detail_refresh to BuildingDetail.
    /// </summary>
    void UpdateLackSlotTime()
    {

        // CancelInvoke does not return from this method, so the current tick still runs
        // SetLackSlotTime once.
        if (m_ui_container["wait_upgrade_status_root"].active == false)
        {
            CancelInvoke("UpdateLackSlotTime");
        }

        if (SetLackSlotTime() == true)
        {
            CancelInvoke("UpdateLackSlotTime");
            MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_building_detail_refresh"), null);
        }

    }

    /// <summary>
    /// Remaining time is the action end minus the game time, and the method returns true once that
    /// is zero or less. The text is still written in that case; for example, end 1000 at game time
    /// 1003 passes -3 to SecToDHMS.
    /// </summary>
    bool SetLackSlotTime()
    {
        bool ret = false;
        long lefttime = m_building_action.m_time_end - TimerManager.GameTime();
        if (lefttime <= 0)
        {
            ret = true;
        }

        m_ui_container["wait_upgrade_status_root"]["wait_time"].text = DocmData.GetLabel(15011) + "\n" + Util.SecToDHMS(lefttime);

            return ret;
    }

    /// <summary>
    /// Runs once a second during an upgrade; when time runs out it broadcasts action_close_btn to
    /// BuildingDetail instead of a refresh.
    /// </summary>
    void UpdateUpgradingTime()
    {
        if (m_ui_container["in_upgrading_status_root"].active == false)
        {
            CancelInvoke("UpdateUpgradingTime");
        }
        if (SetConstructionTime(m_ui_container["in_upgrading_status_root"].transform))
        {
            CancelInvoke("UpdateUpgradingTime");
            MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_close_btn"), null);
        }      
    }

    /// <summary>
    /// Same as UpdateUpgradingTime, but it watches the deconstructing panel and its own invoke
    /// name.
    /// </summary>
    void UpdateDeconstructingTime()
    {
        if (m_ui_container["deconstructing_status_root"].active == false)
        {
            CancelInvoke("UpdateDeconstructingTime");
        }
        if (SetConstructionTime(m_ui_container["deconstructing_status_root"].transform))
        {
            CancelInvoke("UpdateDeconstructingTime");
            MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_close_btn"), null);
        }    
    }

    /// <summary>
    /// Shared by the upgrade and deconstruct panels under root. If there is time left and the
    /// free-instant time covers it, it shows the free panel with a purple bar; for example, 300
    /// free against 240 left. Otherwise it shows a green bar with either the help panel or the
    /// speed-up panel.
    /// </summary>
    bool SetConstructionTime(Transform root)
    {
        bool ret = false;
        long lefttime = m_building_action.m_time_end - TimerManager.GameTime();
        if (lefttime <= 0)
        {
            ret = true;
        }
        else
        {
            int Time = DataUtil.GetFreeInstantTime();
            if (Time >= lefttime)//不需要即时加速
            {
                m_ui_container[root]["speed_up_status_root"].active = false;
                m_ui_container[root]["free_status_root"].active = true;
                m_ui_container[root]["help_status_root"].active = false;
                m_ui_container[root]["progress_bar"]["Foreground"].sprite = "progressbar_purple";
            }       
            else 
            {
                m_ui_container[root]["progress_bar"]["Foreground"].sprite = "progressbar_green";
                // The help panel is shown only when the player has joined an alliance,
                // m_total_can_help is 0 and m_source_alliance_id is 0; otherwise the speed-up
                // panel is shown.
                if (AllianceModel.HasJoin() &&
                    m_building_action.m_total_can_help == 0 && 
                    m_building_action.m_source_alliance_id == 0)
                {
                    m_ui_container[root]["speed_up_status_root"].active = false;
                    m_ui_container[root]["free_status_root"].active = false;
                    m_ui_container[root]["help_status_root"].active = true;
                }
                else
                {
                    m_ui_container[root]["speed_up_status_root"].active = true;
                    m_ui_container[root]["free_status_root"].active = false;
                    m_ui_container[root]["help_status_root"].active = false;
                }
            }          
        }

        m_ui_container[root]["span_time"]["time_desc"].text = Util.SecToDHMS(lefttime);
        // Progress is the elapsed fraction; with a cost of 600 and 150 left it is 1 - 150/600 =
        // 0.75. Multiplying by 1f first keeps the division in floating point.
        m_ui_container[root]["span_time"]["progress_bar"].sliderValue = 1f - (1f*lefttime) / m_building_action.m_time_cost;
        return ret;
    }
    
    /// <summary>
    /// Close only plays the tween backward or hides the root; repeating invokes stop themselves
    /// when their panel becomes inactive.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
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
}
