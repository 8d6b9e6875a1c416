/*
 * Fills the transport, dragon-attack and visit report lists of the report window from the
 * DetailReportList in m_detail_report_list, which each view_* handler replaces from its Hashtable
 * before rebuilding a list. The transport and dragon lists are built from template names: a
 * "detail_report_bg_icon" header, one "report_list_item" per loaded detail, and a trailing
 * "drag_item" only while fewer details are loaded than m_sum. The per-row setters then map each
 * row position back to a detail and fill it. The static AddMore* methods broadcast "Report"
 * actions with an empty Hashtable, and the view_add_more_* handlers rebuild a list when
 * refresh_flag is set. m_new_report_num and status are set by view_dragon_attack_page and read by
 * the row setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DataTable;

public partial class ReportView : WindowBaseView
{
    // Set Transport Report List Value
    private void SetTransportValue(Transform trans, int index)
    {
        // Position 0 of this list is the "detail_report_bg_icon" header row, so row positions are
        // shifted down by one to index m_report_detail_list; for example position 3 reads detail
        // 2.
        index -= 1;

        // Rows are told apart only by GameObject name, so these strings must match the template
        // names that the list builders put into the item list.
        if( trans.name.Equals("detail_report_bg_icon") )
        {
            // Header Bg Icon
            m_ui_container[trans]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 6);
        }
        else if( trans.name.Equals("drag_item") )
        {
            // Drag Item
            if( m_detail_report_list.m_report_detail_list.Count == m_detail_report_list.m_sum )
            {
                // When every report counted in m_sum is already loaded, the drag row is hidden, so
                // the list can no longer be extended from it.
                m_ui_container["dragon_attack_page"]["drag_item"].active = false;
            }
        }
        else
        {
            // The Report
            ReportDetail report_detail = m_detail_report_list.m_report_detail_list[index];
            // The cast requires every detail in this list to carry a ReportParamDispatch; any
            // other param type throws InvalidCastException.
            ReportParamDispatch param = (ReportParamDispatch)report_detail.m_param;

            // Result 0 shows the resource block with id, time and resources. Every other value
            // shows the invalid block instead, and only results 2 and 5 set its text; for other
            // codes describe_desc keeps whatever text it already had.
            if (report_detail.m_result == 0)
            {
                // There is resource;
                m_ui_container[trans]["resource_info_item"].active = true;
                m_ui_container[trans]["report_invaild_item"].active = false;

                // The report id is comma-grouped by Util.LongValueToCommaString before being
                // passed as the argument of label 38003.
                m_ui_container[trans]["header_info_item"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003,
                    Util.LongValueToCommaString(report_detail.m_id));

                // Transport rows show a full year-to-second timestamp, while dragon and visit rows
                // use Util.GetMonthDayTime.
                m_ui_container[trans]["header_info_item"]["detail_date_desc"].text = Util.SecToYMDHMS(report_detail.m_time);

                // The resource list is drawn inside resource_info_item, which was activated just
                // above.
                SetResourceList(m_ui_container[trans]["resource_info_item"].transform, param.m_resource_list);
            }
            else
            {
                // No resource
                m_ui_container[trans]["resource_info_item"].active = false;
                m_ui_container[trans]["report_invaild_item"].active = true;
                if (report_detail.m_result == 2)
                {
                    m_ui_container[trans]["report_invaild_item"]["describe_desc"].text = DocmData.GetLabel(38388);
                }
                else if (report_detail.m_result == 5)
                {
                    m_ui_container[trans]["report_invaild_item"]["describe_desc"].text = DocmData.GetLabel(38389);
                }
            }

            // Uses the shifted index, so the first m_new_report_num details get the new marker;
            // for example, with m_new_report_num 2, details 0 and 1 are marked and detail 2 is
            // not.
            if (index < m_new_report_num)
            {
                m_ui_container[trans]["report_new_root"].active = true;
            }
            else
            {
                m_ui_container[trans]["report_new_root"].active = false;
            }

            // When the local user is the target, the row names and locates the source side;
            // otherwise it names and locates the target side. The alliance flag is true only for a
            // non-empty alliance name, and Equals on a null alliance name would throw
            // NullReferenceException.
            if (report_detail.m_target_user_id == UserData.GetUserId())
            {
                m_ui_container[trans]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38100,
                    DataUtil.GetFullUserName(report_detail.m_source_user_name, report_detail.m_source_kindom_id,
                        report_detail.m_source_alliance_name, !report_detail.m_source_alliance_name.Equals(string.Empty)));
                // Server id, x and y are joined with "&" into the single argument string passed to
                // label 86.
                m_ui_container[trans]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86,
                    report_detail.m_source_sever_id + "&" + report_detail.m_source_coord.m_x + "&" + report_detail.m_source_coord.m_y);
            }
            else
            {
                m_ui_container[trans]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38098,
                    DataUtil.GetFullUserName(report_detail.m_target_user_name, report_detail.m_target_kindom_id,
                        report_detail.m_target_alliance_name, !report_detail.m_target_alliance_name.Equals(string.Empty)));
                m_ui_container[trans]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86,
                    report_detail.m_target_server_id + "&" + report_detail.m_target_coord.m_x + "&" + report_detail.m_target_coord.m_y);
            }

            // Wild type 20 overwrites the describe_desc1 text set in the user branch just above,
            // so this check must stay after that branch.
            if (report_detail.m_target_wild_type == 20)
            {
                m_ui_container[trans]["common_pos_status"]["describe_desc1"].text = DocmData.GetLabel(38367);
            }
        }
    }

    // Add More Transport Report
    public static void AddMoreTransportReport()
    {
        // The payload is empty; only the action name passed to MsgManager.Broadcast selects what
        // happens.
        Hashtable hash_param = new Hashtable();

        MsgManager.Broadcast(MsgHelper.Action("Report", "action_add_more_transport_report"), hash_param);        
    }

    // Drag Transport Status
    public void ReportDragTransportStatus()
    {
        // Scans the transport rows for the first active row whose name contains "drag_item".
        // Contains rather than Equals still matches names that carry a prefix.
        List<Transform> trans_list = m_transport_list.GetTransfromList();
        for (int i = 0; i < trans_list.Count; i++)
        {
            Transform trans = trans_list[i];

            if (trans.name.Contains("drag_item") && trans.gameObject.activeSelf)
            {
                // Label 38206 is the same drag text that view_dragon_attack_page sets when the
                // page opens; break stops after the first matching row.
                m_ui_container[trans]["drag_desc"].text = DocmData.GetLabel(38206);
                break;
            }
        }
    }

    // Release Transport Status
    public void ReportReleaseTransportStatus()
    {
        // Same scan as ReportDragTransportStatus, but writes label 38173; only the first active
        // drag row changes.
        List<Transform> trans_list = m_transport_list.GetTransfromList();
        for (int i = 0; i < trans_list.Count; i++)
        {
            Transform trans = trans_list[i];

            if (trans.name.Contains("drag_item") && trans.gameObject.activeSelf)
            {
                m_ui_container[trans]["drag_desc"].text = DocmData.GetLabel(38173);
                break;
            }
        }
    }

    // Receive View Add More Transport Report Action
    private void view_add_more_transport_report(Hashtable hash_param)
    {
        // Unboxing throws if "refresh_flag" is missing, because unboxing null raises
        // NullReferenceException; when the flag is false the list is left untouched.
        bool refresh_flag = (bool)hash_param["refresh_flag"];
        if (refresh_flag)
        {
            m_ui_container["dragon_attack_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);

            // Replaces the whole detail list, so every later row-setter call reads the new data;
            // the item list built below must match its Count.
            m_detail_report_list = (DetailReportList)hash_param["detail_report_list"];

            List<string> item_list = new List<string>();

            item_list.Add("detail_report_bg_icon");

            // One row per loaded detail. For example, 10 loaded of m_sum 25 gives the header, 10
            // rows and a drag row, 12 items in all; with 25 of 25 loaded there is no drag row.
            for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
            {
                item_list.Add("report_list_item");
            }

            if (m_detail_report_list.m_report_detail_list.Count < m_detail_report_list.m_sum)
            {
                item_list.Add("drag_item");
            }

            // Rebuilds the transport list from the item names; its first flag is false here, while
            // view_dragon_attack_page passes true.
            m_transport_list.SetItemListByMaxIdx(item_list, false, false, null, true);
        }

    }

    // Receive View Add More Dragon Attack Report Action
    private void view_add_more_dragon_attack_report(Hashtable hash_param)
    {
        // Same flow as view_add_more_transport_report, but it rebuilds m_dragon_fight_list.
        bool refresh_flag = (bool)hash_param["refresh_flag"];
        if (refresh_flag)
        {
            m_ui_container["dragon_attack_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);

            // Uses the payload key "detail_report_list", unlike view_dragon_attack_page, which
            // reads "m_detail_report_list".
            m_detail_report_list = (DetailReportList)hash_param["detail_report_list"];

            List<string> item_list = new List<string>();

            item_list.Add("detail_report_bg_icon");

            for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
            {
                item_list.Add("report_list_item");
            }

            // The drag row is added only while loaded details are fewer than m_sum, which keeps
            // SetDragonFightValue from hiding it right away.
            if (m_detail_report_list.m_report_detail_list.Count < m_detail_report_list.m_sum)
            {
                item_list.Add("drag_item");
            }

            m_dragon_fight_list.SetItemListByMaxIdx(item_list, false, false, null, true);
        }
    }

    // View Dragon Attack Page
    public void view_dragon_attack_page(Hashtable hash_param)
    {
        // Set Dragon Attack Page Tab
        m_page_tab.SetTab(m_ui_container["dragon_attack_page"].transform);

        // Loads small texture icon 48 into the page-level dead_sp sprite each time the page opens.
        IconCtrl.LoadIcon(m_ui_container["dragon_contrast_info_item"]["defender_info"]["dead_sp"].transform,DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,48),false);

        // The casts below throw if "m_detail_report_list" or "new_report" is missing or has
        // another type.
        m_detail_report_list = (DetailReportList)hash_param["m_detail_report_list"];

        m_new_report_num = (int)hash_param["new_report"];

        // status is optional in the payload; when it is absent the field keeps its previous value.
        // SetDragonFightValue reads it later to hide share buttons.
        if (hash_param.ContainsKey("status")) { 
            status = (int)hash_param["status"]; 
        }

        string key = "dragon_attack_page";

        m_ui_container[key]["page_status"].SetTab();

        List<string> item_list = new List<string>();

        // Status 0 is the normal report page, with paging buttons, a read request and a drag row.
        // Any other status builds only the header and the rows, with no drag row, so that list can
        // never be extended.
        if (status == 0)
        {
            // idx and cache_report_list are required on this path and decide whether the last-page
            // and next-page buttons are shown.
            int idx = (int)hash_param["idx"];
            List<ReportBrief> cache_report_list = (List<ReportBrief>)hash_param["cache_report_list"];

            if (!IsLastPageBtnShouldShow(idx, cache_report_list))
            {
                SetLastPageBtn(key, false);
            }
            else
            {
                SetLastPageBtn(key, true);
            }

            if (!IsNextPageBtnShouldShow(idx, cache_report_list))
            {
                SetNextPageBtn(key, false);
            }
            else
            {
                SetNextPageBtn(key, true);
            }

            // Collects the ids of every loaded detail so that ReportModel.DetailReportListRead can
            // mark them as read for the DRAGON_FIGHT list.
            List<long> report_id_list = new List<long>();

            for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
            {
                report_id_list.Add(m_detail_report_list.m_report_detail_list[i].m_id);
            }

            // Send Detail Report Read Request
            ReportModel.DetailReportListRead(ReportListType.DRAGON_FIGHT, report_id_list, true);

            item_list.Add("detail_report_bg_icon");

            for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
            {
                item_list.Add("report_list_item");
            }

            // Same drag-row rule as the add-more handlers; for example, 20 loaded of m_sum 20
            // leaves the row out.
            if (m_detail_report_list.m_report_detail_list.Count < m_detail_report_list.m_sum)
            {
                item_list.Add("drag_item");
            }

            // Label 38206 is the same text ReportDragDragonFightStatus sets, so the drag row opens
            // in that state.
            m_ui_container[key]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38206);
        }
        else
        {
            // Read From Gem Energy Event
            item_list.Add("detail_report_bg_icon");

            for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
            {
                item_list.Add("report_list_item");
            }

            // Non-zero status shows the gem_title_root tab in place of the paging controls.
            m_ui_container[key]["gem_title_root"].SetTab();
        }

        // Builds the dragon list with its first flag true, unlike the add-more handlers, which
        // pass false. The page title is set afterwards.
        m_dragon_fight_list.SetItemListByMaxIdx(item_list, true, false, null, true);

        // Set Page Title
        m_ui_container[key]["mail_page_title"].text = DocmData.GetLabel(38365);
    }

    // Set Dragon Attack List Item Value
    public void SetDragonFightValue(Transform trans,int idx)
    {
        // Position 0 is the header row, so positions are shifted to detail indices, as in
        // SetTransportValue.
        idx -= 1;

        if (trans.name.Equals("detail_report_bg_icon"))
        {
            m_ui_container[trans]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 29);
        }
        else if (trans.name.Equals("drag_item"))
        {
            if (m_detail_report_list.m_report_detail_list.Count == m_detail_report_list.m_sum)
            {
                m_ui_container["dragon_attack_page"]["drag_item"].active = false;
            }
        }
        else
        {
            // The row's name gets Util.AddParam(idx) as a prefix. The Equals checks above only
            // test the header and drag names, and the drag scans use Contains, so this prefix does
            // not disturb them.
            trans.name = Util.AddParam(idx) + trans.name;

            // Indexing throws ArgumentOutOfRangeException if the list has more report rows than
            // loaded details.
            ReportDetail report_detail = m_detail_report_list.m_report_detail_list[idx];

            // Every detail in this list must carry a ReportParamDragonAttack, or the cast throws.
            ReportParamDragonAttack param = (ReportParamDragonAttack)report_detail.m_param;

            
            // Result 2 shows only the invalid layout: id, date, tile name and position, with no
            // monster or dragon data.
            if (report_detail.m_result == 2)
            {
                // Result = 2
                // Invild Status
                UITransform invild_status = m_ui_container[trans]["invaild_status"];
                invild_status.SetTab();

                if (idx < m_new_report_num)
                {
                    invild_status["report_new_root"].active = true;
                }
                else
                {
                    invild_status["report_new_root"].active = false;
                }

                // Set Detail Report Id
                invild_status["header_info_item"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003,
                    Util.LongValueToCommaString(report_detail.m_id));

                // Set Detail Report Date
                invild_status["header_info_item"]["detail_date_desc"].text = Util.GetMonthDayTime(report_detail.m_time);

                // Target Name
                string tile_name = MapModel.TileName(report_detail.m_target_wild_type);
                // The defender name is label 38355 followed by a space and the tile name of the
                // target's wild type.
                invild_status["header_info_item"]["defender_name_desc"].text = DocmData.GetLabel(38355)+ " " + tile_name;
                
                // Target Pos
                string target_pos = UserData.GetServerId().ToString() + "&" + report_detail.m_target_coord.m_x.ToString()
                            + "&" + report_detail.m_target_coord.m_y.ToString();

                // The position uses the local user's server id, not a server id from the report.
                invild_status["header_info_item"]["defender_pos_desc"].text = DocmData.GetEscLabel(86,target_pos);


                Transform invild_tans = invild_status.transform;
                Transform bg_tans = m_ui_container[trans]["background"].transform;

                // Each branch ends with the same three steps: SetBackgroundHeight with 30 against
                // the shown status block, the background moved to a fixed (0, 187, 0), then
                // SetWidgetUpDown between background and widget.
                UiUtil.SetBackgroundHeight(invild_tans, bg_tans, 30);

                bg_tans.localPosition = new Vector3(0, 187, 0);

                //Set Widget Up Down
                UiUtil.SetWidgetUpDown(m_ui_container[trans]["background"].transform,
                    m_ui_container[trans]["widget"].transform, 1.0f);
            }
            else
            {  
                // Set Content
                if (param.m_is_challenger_report)
                {
                    // Challenger Wild Monster Battle
                    //  Killed Elite Monster Status
                    UITransform elite_status = m_ui_container[trans]["killed_elite_monster_status"];
                    // Challenger reports use their own tab instead of the normal
                    // dragon-versus-monster layout.
                    elite_status.SetTab();

                    if (idx < m_new_report_num)
                    {
                        elite_status["report_new_root"].active = true;
                    }
                    else
                    {
                        elite_status["report_new_root"].active = false;
                    }

                    // Set Detail Report Id
                    elite_status["header_info_item"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003,
                        Util.LongValueToCommaString(report_detail.m_id));

                    // Set Detail Report Date
                    elite_status["header_info_item"]["detail_date_desc"].text = Util.GetMonthDayTime(report_detail.m_time);

                    // Target Name
                    string tile_name = MapModel.TileName(param.m_monster.m_wild_id) + "&" +
                        param.m_monster.m_level.ToString();

                    // Label 60123 is filled with "name&level", and its result becomes the argument
                    // of label 38024.
                    elite_status["header_info_item"]["defender_name_desc"].text = DocmData.GetEscLabel(38024,
                        DocmData.GetEscLabel(60123, tile_name));

                    // Target Pos
                    string target_pos = UserData.GetServerId().ToString() + "&" + report_detail.m_target_coord.m_x.ToString()
                                + "&" + report_detail.m_target_coord.m_y.ToString();

                    elite_status["header_info_item"]["defender_pos_desc"].text = DocmData.GetEscLabel(86, target_pos);

                    // Elite Name
                    tile_name = MapModel.TileName(param.m_monster.m_wild_id);
                    // This line names the monster without its level, unlike the header above.
                    elite_status["monster_info_item"]["killed_info_desc"].text = DocmData.GetEscLabel(38379,
                        tile_name);

                    // Challenger Rewards
                    if (param.m_challenger_reward_list.Count != 0)
                    {
                        // The reward block appears only when m_challenger_reward_list is
                        // non-empty.
                        elite_status["challenger_rewards_info_item"].active = true;

                        // Set Show Reward
                        float item_height = 70;
                        elite_status["challenger_rewards_info_item"]["challenger_rewards_info"].text = DocmData.GetLabel(38380);

                        // A fresh ObjInstantian is set up on challenger_reward_item_list with a
                        // row height of 70 each time the row is filled.
                        ObjInstantian reward_instant = new ObjInstantian();
                        List<Transform> reward_trans = new List<Transform>();

                        reward_instant.Init(elite_status["challenger_rewards_info_item"]["challenger_reward_item_list"].transform,
                            item_height, 1.0f, 1, false);

                        List<Reward> challenger_reward_list = new List<Reward>();
                        // The rows shown come from a copy of param.m_reward_list.
                        challenger_reward_list.AddRange(param.m_reward_list);

                        
                        // The loop reads reward_trans[i], so Instantiate must return at least one
                        // transform per reward.
                        reward_instant.Instantiate(challenger_reward_list.Count, ref reward_trans, true);

                        for (int i = 0; i < challenger_reward_list.Count; i++)
                        {
                            UITransform current = new UITransform(reward_trans[i]);

                            RewardUtil.SetReward(current["challenger_rewards_icon"].transform, challenger_reward_list[i],
                                true, false, true);

                            current["challenger_rewards_name_desc"].text = challenger_reward_list[i].m_name;
                            // Each reward count is converted to a string and passed to label 48.
                            current["challenger_rewards_num_desc"].text = DocmData.GetEscLabel(48,
                                challenger_reward_list[i].m_num.ToString());
                        }

                        // The layout calls run top to bottom: monster info to reward block, title
                        // to item list, the line sprite's height from the item list, title to
                        // line, then reward block to share button. All of them use a spacing of 10
                        // except the line steps.
                        Transform monster_info_trans = elite_status["monster_info_item"].transform;
                        Transform reward_info_trans = elite_status["challenger_rewards_info_item"].transform;
                        Transform share_btn_trans = elite_status["dragon_attack_share_btn"].transform;

                        // Set Widget Up Down
                        UiUtil.SetWidgetUpDown(monster_info_trans, reward_info_trans, 10);

                        monster_info_trans = elite_status["luck_rewards_title_info"].transform;
                        reward_info_trans = elite_status["challenger_reward_item_list"].transform;

                        UiUtil.SetWidgetUpDown(monster_info_trans, reward_info_trans, 10);

                        monster_info_trans = elite_status["challenger_rewards_info_item"].transform;

                        UiUtil.SetBackgroundHeight(elite_status["challenger_rewards_info_item"]["challenger_reward_item_list"].transform,
                            elite_status["challenger_rewards_info_item"]["line_sp"].transform, 32,0f);

                        UiUtil.SetWidgetUpDown(elite_status["challenger_rewards_info_item"]["luck_rewards_title_info"].transform,
                            elite_status["challenger_rewards_info_item"]["line_sp"].transform, 0);

                        UiUtil.SetWidgetUpDown(monster_info_trans, share_btn_trans, 10);

                    }
                    else
                    {
                        elite_status["challenger_rewards_info_item"].active = false;

                        // With no challenger rewards, monster info is linked directly to the share
                        // button with spacing 10.
                        Transform monster_info_trans = elite_status["monster_info_item"].transform;
                        Transform share_btn_trans = elite_status["dragon_attack_share_btn"].transform;

                        // Set Widget Up Down
                        UiUtil.SetWidgetUpDown(monster_info_trans, share_btn_trans, 10);    
                    }

                    // Disable Share Status
                    if (status == 1)
                    {
                        // Status 1 comes from view_dragon_attack_page's non-zero path and hides
                        // the share button.
                        elite_status["dragon_attack_share_btn"].active = false;
                    }

                    Transform elite_invild_tans = elite_status.transform;
                    Transform elite_bg_tans = m_ui_container[trans]["background"].transform;

                    UiUtil.SetBackgroundHeight(elite_invild_tans, elite_bg_tans, 30);

                    // Same background sizing and fixed position as the invalid branch, measured
                    // against the elite status block.
                    elite_bg_tans.localPosition = new Vector3(0, 187, 0);

                    // Set Widget Up Down
                    UiUtil.SetWidgetUpDown(m_ui_container[trans]["background"].transform,
                        m_ui_container[trans]["widget"].transform, 1.0f);
                }
                else
                {
                    //  Vaild Status
                    UITransform vaild_status = m_ui_container[trans]["vaild_status"];
                    // The normal layout shows the monster against the attacking dragon, attack
                    // statistics and rewards.
                    vaild_status.SetTab();

                    if (idx < m_new_report_num)
                    {
                        vaild_status["report_new_root"].active = true;
                    }
                    else
                    {
                        vaild_status["report_new_root"].active = false;
                    }

                    // Set Detail Report Id
                    vaild_status["header_info_item"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003,
                        Util.LongValueToCommaString(report_detail.m_id));

                    // Set Detail Report Date
                    vaild_status["header_info_item"]["detail_date_desc"].text = Util.GetMonthDayTime(report_detail.m_time);
                    
                    // Monster Icon
                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_monster_icon"].icon = param.m_monster.m_icon_name;
                   
                    // A monster at 0 current HP gets a black icon and the dead flag; any other HP
                    // value restores the colour and hides the flag.
                    if (param.m_monster.m_current_hp == 0)
                    {
                        // Black
                        vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_monster_icon"].color
							= new Color(0, 0, 0);
                        //Dead Flag Show
                        vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["dead_sp"].active = true;
                    }
                    else
                    {
                        // Recvoer
                        vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_monster_icon"].color
							= new Color(255, 255, 255);
                        //Dead Flag Hide
                        vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["dead_sp"].active = false;
                    }

                    // Loss Hp Percent
                    float loss_hp_percent = param.m_monster.m_loss_hp_percent;
                    // Damage is given as a percentage of total HP in double arithmetic; for
                    // example, 1234 lost of 5000 gives 24.68. A total HP of 0 yields Infinity or
                    // NaN rather than an exception.
                    double loss_hp = param.m_monster.m_loss_hp * 100.0 / param.m_monster.m_total_hp;

                    loss_hp = System.Math.Round(loss_hp, 2);

                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["lose_hp_desc"].text
                        = DocmData.GetEscLabel(5, "-" + loss_hp.ToString());

                    // The slider takes m_loss_hp_percent as it is, as a fraction.
                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_hp_progress_bar"].sliderValue = loss_hp_percent;

                    // The same fraction is shown multiplied by 100 and rounded to two places; for
                    // example, 0.2468f gives 24.68, and rounding hides float noise such as
                    // 24.679999.
                    double temp_loss_hp_percent = loss_hp_percent * 100;
                    temp_loss_hp_percent = System.Math.Round(temp_loss_hp_percent, 2);

                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_hp_progress_bar"]["desc"].text = DocmData.GetEscLabel(5, temp_loss_hp_percent.ToString());


                    string tile_name = MapModel.TileName(param.m_monster.m_wild_id) + "&" +
                        param.m_monster.m_level.ToString();

                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_name_desc"].text = DocmData.GetEscLabel(60123,
                        tile_name);

                    // As in the other branches, the position pairs the local server id with the
                    // report's target coordinates.
                    string target_pos = UserData.GetServerId().ToString() + "&" + report_detail.m_target_coord.m_x.ToString()
                            + "&" + report_detail.m_target_coord.m_y.ToString();

                    vaild_status["dragon_contrast_info_item"]["defender_info"]["monster_info"]["defender_pos_desc"].text = DocmData.GetEscLabel(86, target_pos);

                    // Attacker Dragon Info
                    vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["attacker_dragon_icon"].icon = param.m_dragon.m_icon_name;

                    vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["exp_icon"].icon 
                        = DataUtil.GetIconName(ICON_TYPE.REWARD, 44);

                    // A max-level dragon shows the max-level tab with no experience bar. Only the
                    // level-up marker is set there.
                    if (param.m_dragon.m_max_level)
                    {
                        vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_max_level_status"].SetTab();

                        if (param.m_dragon.m_lv_up)
                        {
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["lv_up_root"].active = true;
                        }
                        else
                        {
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["lv_up_root"].active = false;
                        }
                    }
                    else
                    {
                        vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_normal_status"].SetTab();

                        long cur_exp = param.m_dragon.m_cur_exp;
                        
                        // Despite its name, next_lv holds the current level. The span is the
                        // experience of level+1 minus that of level; for example, 1500 − 1000 =
                        // 500, and a current experience of 250 fills the bar to 0.5.
                        int next_lv = param.m_dragon.m_level;

                        int next_level_base_exp = DragonModel.GetDragonLevelExp(next_lv + 1)
                            - DragonModel.GetDragonLevelExp(next_lv);

                        // A span of 0 makes this float division give Infinity or NaN instead of
                        // throwing.
                        vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_normal_status"]["attacker_exp_progress_bar"].sliderValue = (float)cur_exp / (float)next_level_base_exp;
                        vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_normal_status"]["attacker_exp_progress_bar"]["desc"].text = Util.LongValueToCommaString(cur_exp) + "/" + Util.LongValueToCommaString(next_level_base_exp);

                        int dragon_exp = param.m_dragon.m_add_exp;

                        // Gains above 1,000,000 are shown in thousands with integer truncation;
                        // for example, 2,345,678 becomes "+2,345k". Exactly 1,000,000 is still
                        // shown in full.
                        if (dragon_exp > 1000000)
                        {
                            dragon_exp = dragon_exp / 1000;
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_normal_status"]["exp_reward_desc"].text
                                = "+" + Util.LongValueToCommaString(dragon_exp) + "k";
                        }
                        else
                        {
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["dragon_normal_status"]["exp_reward_desc"].text
                             = "+" + Util.LongValueToCommaString(dragon_exp);
                        }

                        if (param.m_dragon.m_lv_up)
                        {
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["lv_up_root"].active = true;
                        }
                        else
                        {
                            vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["lv_up_root"].active = false;
                        }

                    }
                   

                    // tile_name is reused for the dragon's "name&level" string passed to label
                    // 60123.
                    tile_name = param.m_dragon.m_name + "&" +
                        param.m_dragon.m_level.ToString();

                    vaild_status["dragon_contrast_info_item"]["attacker_info"]["dragon_info"]["attacker_dragon_name_desc"].text = DocmData.GetEscLabel(60123,
                        tile_name);

                    // Dragon Attack Effect
                    // Cur Combo Bonus
                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["cur_bonus"]["info_desc"].text = DocmData.GetEscLabel(5, param.m_dragon_attack_info.m_cur_combo_attack_percent.ToString());

                    // Next Combo Bonus
                    if (param.m_monster.m_current_hp == 0)
                    {
                        // The next-combo bonus is hidden once the monster's current HP is 0, but
                        // its text is still written below.
                        vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["next_bonus"].active = false;
                    }
                    else
                    {
                        vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["next_bonus"].active = true;
                    }

                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["next_bonus"]["info_desc"].text = DocmData.GetEscLabel(5, param.m_dragon_attack_info.m_next_combo_attack_percent.ToString());

                    // Normal Attack Num
                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["normal_attack_num"]["info_lb"].text = DocmData.GetEscLabel(38360, param.m_dragon_attack_info.m_normal_attack_num.ToString());

                    // Crit Attack Num                           
                    if (param.m_dragon_attack_info.m_crit_attack_num == 0)
                    {
                        // A crit count of 0 hides the crit row.
                        vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["crits_attack_num"].active = false;
                    }
                    else
                    {
                        vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["crits_attack_num"]["info_desc"].text
                            = param.m_dragon_attack_info.m_crit_attack_num.ToString();
                    }

                    // Cur Combo Num
                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["cur_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38362, param.m_dragon_attack_info.m_cur_combo_num.ToString());

                    // Max Combo Num
                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["max_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38363, param.m_dragon_attack_info.m_max_combo_num.ToString());

                    // Cur Alliance Talent Skill Bonus
                    vaild_status["dragon_attack_effect_item"]["effect_info"]["live_status"]["cur_al_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,
                        param.m_dragon_attack_info.m_cur_al_combo_attack_percent.ToString());

                   
                    // With no HP lost, the reward block is hidden and the no-damage item is shown
                    // between the attack effect block and the share button.
                    if (param.m_monster.m_loss_hp == 0)
                    {
                        vaild_status["rewards_info_item"].active = false;
                        vaild_status["no_damage_item"].active = true;

                        // Spacing 40 above the no-damage item, then 10 down to the share button.
                        Transform dragon_attack_trans = vaild_status["dragon_attack_effect_item"].transform;
                        Transform no_damage_trans = vaild_status["no_damage_item"].transform;
                        Transform share_btn_trans = vaild_status["dragon_attack_share_btn"].transform;

                        // Set Widget Up Down
                        UiUtil.SetWidgetUpDown(dragon_attack_trans, no_damage_trans, 40);
                        UiUtil.SetWidgetUpDown(no_damage_trans, share_btn_trans, 10);
                    }
                    else
                    {
                        vaild_status["no_damage_item"].active = false;

                        // With damage dealt, the attack effect block links straight to the share
                        // button with spacing 35; the reward branch below may link the share
                        // button again.
                        Transform dragon_attack_trans = vaild_status["dragon_attack_effect_item"].transform;
                        Transform share_btn_trans = vaild_status["dragon_attack_share_btn"].transform;

                        // Set Widget Up Down
                        UiUtil.SetWidgetUpDown(dragon_attack_trans, share_btn_trans, 35);
                    }
                    
                    // Dragon Attack Rewards
                    if (param.m_reward_list.Count != 0 && param.m_monster.m_loss_hp > 0)
                    {
                        // Rewards need both a non-empty m_reward_list and positive HP loss, so a
                        // no-damage report never shows rewards.
                        vaild_status["rewards_info_item"].active = true;

                        // Set Show Reward

                        float item_height = 70;
                        vaild_status["generous_rewards_title_lb"].text = DocmData.GetLabel(38050);

                        ObjInstantian reward_instant = new ObjInstantian();
                        List<Transform> reward_trans = new List<Transform>();

                        reward_instant.Init(vaild_status["reward_item_list"].transform,
                            item_height, 1.0f, 1, false);

                        List<Reward> reward_list = new List<Reward>();
                        reward_list.AddRange(param.m_reward_list);
                        // Extra rewards are appended after the base rewards; for example, 3 base
                        // and 2 extra give 5 rows.
                        if (param.m_show_extra_reward)
                        {
                            reward_list.AddRange(param.m_extra_list);                            
                        }
                        // One row is created per reward in the combined list; the loop indexes
                        // reward_trans by the same count.
                        reward_instant.Instantiate(reward_list.Count, ref reward_trans, true);

                        for (int i = 0; i < reward_list.Count; i++)
                        {
                            UITransform current = new UITransform(reward_trans[i]);

                            RewardUtil.SetReward(current["generous_rewards_icon"].transform, reward_list[i],
                                true, false, true);

                            current["generous_rewards_name_desc"].text = reward_list[i].m_name;
                            current["generous_rewards_num_desc"].text = DocmData.GetEscLabel(48,
                                reward_list[i].m_num.ToString());
                        }

                        // Layout order: effect block to reward block (36), title to item list
                        // (16), the line's height from the item list, title to line, then reward
                        // block to share button (10).
                        Transform dragon_attack_trans = vaild_status["dragon_attack_effect_item"].transform;
                        Transform reward_info_trans = vaild_status["rewards_info_item"].transform;

                        // Set Widget Up Down
                        UiUtil.SetWidgetUpDown(dragon_attack_trans, reward_info_trans, 36);

                        dragon_attack_trans = vaild_status["luck_rewards_title_info"].transform;
                        reward_info_trans = vaild_status["reward_item_list"].transform;

                        UiUtil.SetWidgetUpDown(dragon_attack_trans, reward_info_trans, 16);

                        dragon_attack_trans = vaild_status["rewards_info_item"].transform;

                        Transform share_btn_trans = vaild_status["dragon_attack_share_btn"].transform;

                        UiUtil.SetBackgroundHeight(vaild_status["rewards_info_item"]["reward_item_list"].transform,
                            vaild_status["rewards_info_item"]["line_sp"].transform, 32, 0f);

                        UiUtil.SetWidgetUpDown(vaild_status["rewards_info_item"]["luck_rewards_title_info"].transform,
                            vaild_status["rewards_info_item"]["line_sp"].transform, 0);

                        UiUtil.SetWidgetUpDown(dragon_attack_trans, share_btn_trans, 10);

                    }
                    else
                    {
                        // This branch hides the reward block, for example when the reward list is
                        // empty even though damage was dealt.
                        vaild_status["rewards_info_item"].active = false;
                    }

                    // Disable Share Status
                    if (status == 1)
                    {
                        // Status 1 hides the share button, as in the challenger branch.
                        vaild_status["dragon_attack_share_btn"].active = false;
                    }

                    if (report_detail.m_result == 2)
                    {
                        Transform vaild_invild_tans = vaild_status["invaild_status"].transform;
                        Transform vaild_bg_tans = m_ui_container[trans]["background"].transform;

                        UiUtil.SetBackgroundHeight(vaild_invild_tans, vaild_bg_tans, 30);

                        vaild_bg_tans.localPosition = new Vector3(0, 187, 0);
                    }
                    else
                    {
                        Transform vaild_normal_tans = vaild_status.transform;
                        Transform vaild_normal_bg_tans = m_ui_container[trans]["background"].transform;

                        UiUtil.SetBackgroundHeight(vaild_normal_tans, vaild_normal_bg_tans, 30);

                        // After the height and position are set, the background and widget are
                        // linked with 1.0f, as in the other branches.
                        vaild_normal_bg_tans.localPosition = new Vector3(0, 187, 0);
                    }

                    // Set Widget Up Down
                    UiUtil.SetWidgetUpDown(m_ui_container[trans]["background"].transform,
                        m_ui_container[trans]["widget"].transform, 1.0f);
                }
            }
        }
    }

    // Add More Dragon Fight Report
    public static void AddMoreDragonFightReport()
    {
        Hashtable hash_param = new Hashtable();

        // The empty payload is broadcast under "action_add_more_dragon_attack_report", the name
        // matching view_add_more_dragon_attack_report.
        MsgManager.Broadcast(MsgHelper.Action("Report", "action_add_more_dragon_attack_report"), hash_param);
    }
 
    // Drag Status
    public void ReportDragDragonFightStatus()
    {
        // Same scan as the transport version, on m_dragon_fight_list: the first active row
        // containing "drag_item" gets label 38206.
        List<Transform> trans_list = m_dragon_fight_list.GetTransfromList();
        for (int i = 0; i < trans_list.Count; i++)
        {
            Transform trans = trans_list[i];

            if (trans.name.Contains("drag_item") && trans.gameObject.activeSelf)
            {
                m_ui_container[trans]["drag_desc"].text = DocmData.GetLabel(38206);
                break;
            }
        }
    }

    // Release Status
    public void ReportReleaseDragonFightStatus()
    {
        // Same scan again, writing label 38173 on release.
        List<Transform> trans_list = m_dragon_fight_list.GetTransfromList();
        for (int i = 0; i < trans_list.Count; i++)
        {
            Transform trans = trans_list[i];

            if (trans.name.Contains("drag_item") && trans.gameObject.activeSelf)
            {
                m_ui_container[trans]["drag_desc"].text = DocmData.GetLabel(38173);
                break;
            }
        }

    }

    // View Current Visit Page
    public void view_visit_page(Hashtable hash_param)
    {
        // Set Visit Page Tab
        m_page_tab.SetTab(m_ui_container["visit_page"].transform);

        // The visit page has no status switch, so idx and cache_report_list are always required.
        m_ui_container["visit_page"]["page_status"].SetTab();

        m_detail_report_list = (DetailReportList)hash_param["m_detail_report_list"];

        int idx = (int)hash_param["idx"];
        List<ReportBrief> cache_report_list = (List<ReportBrief>)hash_param["cache_report_list"];

        string key = "visit_page";

        if (!IsLastPageBtnShouldShow(idx, cache_report_list))
        {
            SetLastPageBtn(key, false);
        }
        else
        {
            SetLastPageBtn(key, true);
        }

        if (!IsNextPageBtnShouldShow(idx, cache_report_list))
        {
            SetNextPageBtn(key, false);
        }
        else
        {
            SetNextPageBtn(key, true);
        }

        // As on the dragon page, the ids of every loaded detail are collected and marked read,
        // here for the VISIT list.
        List<long> report_id_list = new List<long>();

        for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i++)
        {
            report_id_list.Add(m_detail_report_list.m_report_detail_list[i].m_id);
        }
        
        // The visit list is sized by the detail count alone. Its header icon and drag row are
        // fixed page nodes, so SetVisitValue uses idx without a shift.
        m_visit_report_list.SetLayerMaxIdx(m_detail_report_list.m_report_detail_list.Count, true, false);

        // Send Detail Report Read Request
        ReportModel.DetailReportListRead(ReportListType.VISIT, report_id_list, true);

        m_ui_container[key]["mail_page_title"].text = DocmData.GetLabel(38323);
        m_ui_container[key]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
        // Resets the drag text to label 38206 each time the page opens.
        m_ui_container[key]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38206);

    }

    /// <summary>
    /// Fills one visit row: invitations sent show the target side, and accepted visits show the
    /// source side.
    /// </summary>
    private void SetVisitValue(Transform trans, int idx)
    {
        if (trans.name.Equals("drag_item"))
        {
            // Hides the page's fixed drag row once every report in m_sum is loaded.
            if (m_detail_report_list.m_report_detail_list.Count == m_detail_report_list.m_sum)
            {
                m_ui_container["visit_page"]["drag_item"].active = false;
            }
        }
        else
        {
            ReportDetail report_detail = m_detail_report_list.m_report_detail_list[idx];
            // The row name gets the index and the report id prefixed, both via Util.AddParam.
            trans.name = Util.AddParam(idx) + Util.AddParam(report_detail.m_id) + trans.name;

            // The cast throws if a detail in this list does not carry a ReportParamVisit.
            ReportParamVisit param = (ReportParamVisit)report_detail.m_param;
            
            m_ui_container[trans]["tltle_lb"].text = DocmData.GetEscLabel(38003,
                Util.LongValueToCommaString(report_detail.m_id));

            m_ui_container[trans]["time_desc"].text = Util.GetMonthDayTime(report_detail.m_time);

            // Category 1 is an invitation, shown with the target's avatar and city and the
            // source's reward number. Any other category is treated as an accepted visit.
            if (report_detail.m_category == 1)
            {
                // Visit Invitation
                m_ui_container[trans]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.PLAYER,
                    param.m_target_avatar);

                m_ui_container[trans]["target_name_desc"].text = DocmData.GetEscLabel(38334,
                    report_detail.m_target_city_name);

                m_ui_container[trans]["reward_root"]["desc"].text =
                   DocmData.GetEscLabel(62, param.m_source_reward_num.ToString());

                // For invitations, the visit result only chooses between labels 38336 and 38335;
                // the miss marker always stays hidden.
                if (param.m_visit_result)
                {
                    m_ui_container[trans]["invite_desc"].text = DocmData.GetLabel(38336);
                }
                else
                {
                    m_ui_container[trans]["invite_desc"].text = DocmData.GetLabel(38335);
                }

                m_ui_container[trans]["visit_status_root"]["miss_status"].active = false;
            }
            else
            {
                // Visit Accept
                m_ui_container[trans]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.PLAYER,
                    param.m_source_avatar);

                // Accepted visits show the source's avatar, city and user name.
                m_ui_container[trans]["target_name_desc"].text = DocmData.GetEscLabel(38333,
                    report_detail.m_source_city_name);

                // On success the target's reward number is shown and the miss marker hidden.
                // Otherwise reward_root is hidden and the miss marker shown.
                if (param.m_visit_result)
                {
                    m_ui_container[trans]["invite_desc"].text = DocmData.GetEscLabel(38346,
                        report_detail.m_source_user_name);
                    m_ui_container[trans]["visit_status_root"]["miss_status"].active = false;

                    m_ui_container[trans]["reward_root"]["desc"].text =
                    DocmData.GetEscLabel(62, param.m_target_reward_num.ToString());
                }
                else
                {
                    m_ui_container[trans]["invite_desc"].text = DocmData.GetEscLabel(38324,
                        report_detail.m_source_user_name);
                    m_ui_container[trans]["reward_root"].active = false;
                    m_ui_container[trans]["visit_status_root"]["miss_status"].active = true;
                }
            }
        }
    }

    // Add More Visit Report
    public static void AddMoreVisitReport()
    {
        Hashtable hash_param = new Hashtable();

        // The empty payload is broadcast under "action_add_more_visit_report".
        MsgManager.Broadcast(MsgHelper.Action("Report", "action_add_more_visit_report"), hash_param);
    }

    // Visit Report Drag Status
    public void VisitReportDragStatus()
    {
        // The visit drag status writes the fixed page drag row directly, without scanning list
        // rows.
        m_ui_container["visit_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38206);
    }
}
