/*
 * Drives a building detail window. action_open resolves a BuildingDetail, either a new level-0
 * building or the building at a map position, adds flags to the parameter table and renders it.
 * The button handlers then act on that cached detail: they send build, obstacle-clear, cancel,
 * help or speed-up requests, or open other windows, and most of them close this window afterward.
 * All communication goes through MsgManager broadcasts of plugin/action names. Several handlers
 * register action_requir_update_callback, which reopens the window from the state kept in fields.
 * action_open must run before any handler, because every handler dereferences m_building_detail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingDetailCtl : WindowBaseCtl 
{
    public BuildingDetailCtl()
    {
        
    }

    /// <summary>
    /// Detail shown by the window. Every button handler reads it, so it must be set by action_open
    /// before any handler runs.
    /// </summary>
    private BuildingDetail m_building_detail;

    /// <summary>
    /// Name of the window that opened this one. action_back_btn reopens it; it is empty when the
    /// caller gave none.
    /// </summary>
    private string m_window_name;

    /// <summary>
    /// True when the window shows a building about to be placed rather than one already on the map.
    /// It switches upgrade and instant handling to a FreeMap placement broadcast.
    /// </summary>
    private bool m_is_create;

    /// <summary>
    /// Map position of the building. It is only overwritten when "building_pos" is supplied, so a
    /// reopen without that key reuses the last position.
    /// </summary>
    private int m_pos;

    private bool m_is_drop_down;

    /// <summary>
    /// Value passed in on open and echoed back into the render parameters.
    /// action_requir_update_callback resends it so a reopened create window keeps it.
    /// </summary>
    private bool m_is_building_area_max;
    
    /// <summary>
    /// Static registration, so it is not tied to a window instance. After the Resource refresh
    /// request completes, the window is reopened through action_requir_update_callback.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Resource", "action_refresh"),
                               MsgHelper.Action("BuildingDetail", "action_requir_update_callback"), false);
    }

    public override IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        // Same reopen hook as Init, but for the item list refresh of the LevelUpItem window. It is
        // registered once per window initialisation.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("LevelUpItem", "action_refresh_item_list"),
                  MsgHelper.Action("BuildingDetail", "action_requir_update_callback"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        // Reset on every open, so a previous create session does not leak into a normal open.
        m_is_create = false;

        if (map.ContainsKey("building_pos"))
        {
            m_pos = (int)map["building_pos"];
        }

        // The create path requires an int under "id". Unboxing the null that a missing key returns
        // would throw before any detail is built.
        if (map.ContainsKey("create") && (bool)map["create"])
        {
            m_is_create = true;
            int id = (int)map["id"];
            int level = 0;
            // Creation always starts from level 0 at the current m_pos.
            m_building_detail = BuildingModel.GetBuildingDetail(id, level, m_pos);
        }
        else
        {
            m_building_detail = BuildingModel.GetBuildingDetailByPos(m_pos);
        }

        if (map.ContainsKey("window_name"))
        {
            m_window_name = (string)map["window_name"];
        }
        else
        {
            m_window_name = string.Empty;
        }

        // An existing building at level 0 that is not type 1 and has no running action has nothing
        // to show. Error 10113 is displayed and the coroutine ends before RenderView, so the
        // window is never drawn.
        if (!m_is_create && m_building_detail.m_level == 0 &&
            m_building_detail.m_type != 1 &&
            m_building_detail.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            Hashtable param = new Hashtable();
            param.Add("status", 0);
            param.Add("content", DocmData.GetErrorDesc(10113));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);

            if (string.IsNullOrEmpty(m_window_name))
            {
                MsgManager.Broadcast(MsgHelper.Action(m_window_name, "action_close"), new Hashtable());
            }
            yield break;
        }

        // The instant-finish flag is computed only when no action is running on the building.
        // Otherwise the key is simply not added for the view.
        if (m_building_detail.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            bool canInstant = SpeedUpModel.CanInstantSpeedUp(m_building_detail.m_building_gem_cost);
            AddParam(map, "canInstant", canInstant);
        }

        // Defaults to false on each open unless the caller passes the flag explicitly.
        m_is_building_area_max = false;
        if(map.ContainsKey("is_building_area_max"))
        {
            m_is_building_area_max = (bool)map["is_building_area_max"];
        }
        AddParam(map, "is_building_area_max", m_is_building_area_max);

        AddParam(map, "building_detail", m_building_detail);
        RenderView(map);
    }


    /// <summary>
    /// Re-renders with fresh data. It uses a detail passed in the map if there is one, otherwise
    /// the cached one, and runs it through UpdateBuildingDetail.
    /// </summary>
    IEnumerator action_building_detail_refresh(Hashtable map)
    {
        if(map.ContainsKey("building_detail"))
        {
            m_building_detail = (BuildingDetail)map["building_detail"];
        }
        m_building_detail = BuildingModel.UpdateBuildingDetail(m_building_detail);
        AddParam(map, "building_detail", m_building_detail);

        // Unlike action_open, there is no type check here. Any non-create building that has
        // dropped to level 0 with no running action closes the window, for example after a
        // construction was cancelled.
        if (!m_is_create && m_building_detail.m_level == 0 &&
            m_building_detail.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        // The view receives "re_pos" as false unless the caller sets it.
        bool re_pos = false;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
    }

    /// <summary>
    /// click Button;click remove button
    /// </summary>
    public IEnumerator action_remove_btn(Hashtable map)
    {
        // Opens the Destroy window for this position. Its callback closes this window once the
        // removal is done there, so nothing is removed here directly.
        Hashtable param = new Hashtable();
        param.Add("building_pos", m_building_detail.m_pos_id);

        param.Add("destroy_callback", MsgHelper.Action(m_cur_plugin, "action_remove_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_open"), param);
        yield break;
    }

    public IEnumerator action_remove_callback(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    /// <summary>
    /// Starts construction or upgrade without gems, using upgrade type 0 for every request sent
    /// here.
    /// </summary>
    public IEnumerator action_upgrade_btn(Hashtable map)
    {
        // A guide click sound plays whenever either guide window is active, independent of which
        // branch follows.
        if (WindowManager.GetAtive("QuestGuide") || WindowManager.GetAtive("NewHandGuide"))
        {

            MusicManager.Play(Enum_Music.Click_Guide_NewPlayer.ToString(), true);

        }

        // A new building is not requested from the server here. The detail goes to FreeMap for
        // placement and all windows close. While the age is changing, the click does nothing.
        if (m_is_create)
        {
            if (!CityModel.IsAgeChanging())
            {
                Hashtable param = new Hashtable();
                param.Add("building_detail", m_building_detail);

                param.Add("upgrade_type", 0);

                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_building"), param);
                MdUtil.CloseAllWindow(string.Empty);
            }

        }
        else
        {
            // Type 1 buildings take the obstacle-clear request, which is awaited. The window
            // closes only when the error code is 0.
            if (m_building_detail.m_type == 1)
            {
                float cur_time = Time.realtimeSinceStartup;
                MdNetParam mdnp = BuildingModel.RequestClearObstacle(m_building_detail, 0, m_building_detail.m_pos_id);
                yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
                int err_code = NetProtocol.GetErrCode(mdnp, true);
                if (err_code == 0)
                {
                    if (m_building_detail.m_type != 1)
                    {

                        MusicManager.Play(Enum_Music.Start_to_Build.ToString(), false);
                    }
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                }
            }
            else if(GuideModel.IsGuideing())
            {
                Hashtable hash_param = new Hashtable();
                MdNetParam mdnp = BuildingModel.RequestBuildSync(m_building_detail, 0, m_building_detail.m_pos_id);

                yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
                int err_code = NetProtocol.GetErrCode(mdnp, true);

                if (err_code == 0)
                {

                    MusicManager.Play(Enum_Music.Start_to_Build.ToString(), false);
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
           
                }
            }
            else 
            {
                // In the normal path, a mask opens for 0.33 seconds. The request is then sent
                // asynchronously and the window closes without waiting for the server's reply.
                Hashtable hash_param = new Hashtable();
                hash_param.Add("status", 1);
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_param);

                yield return new WaitForSeconds(0.33f);
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), hash_param);

                MdNetParam mdnp = BuildingModel.RequestBuild(m_building_detail, 0, m_building_detail.m_pos_id);
                NetProtocol.AsyncRequest(mdnp);
                MusicManager.Play(Enum_Music.Start_to_Build.ToString(), false);
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                // A zero build time means the upgrade completes at once, so the completion tip is
                // queued locally. Tip doc 216 is used for buildings without levels and doc 3
                // otherwise. The content receives next level and name joined by "&".
                if (m_building_detail.m_build_time == 0)
                {
                    TipDetail tip_detail = new TipDetail();
                    tip_detail.m_music = 51;
                    BuildingAttribute ba = BuildingModel.GetBuildingAttribute(m_building_detail.m_id);
                    int doc_id;
                    if (ba.m_without_level)
                    {
                        doc_id = 216;
                    }
                    else
                    {
                        doc_id = 3;
                    }

                    tip_detail.m_tip_type = 4;
                    tip_detail.m_icon_name = m_building_detail.m_icon_name;
                    tip_detail.m_content_type = 3;
                    tip_detail.m_title = DocmData.GetTipsNameLabel(doc_id);
                    tip_detail.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(doc_id),
                                                              m_building_detail.m_next_level + "&" + m_building_detail.m_name);
                    TipModel.AddTips(tip_detail);


                }
            }


        }

        yield break;
    }

    /// <summary>
    /// 要求升级后的建筑详情作更新
    /// </summary>
    public IEnumerator action_refresh_call_back(Hashtable hash_param)
    {
        m_building_detail = BuildingModel.UpdateBuildingDetail(m_building_detail);
        AddParam(hash_param, "building_detail", m_building_detail);
        AddParam(hash_param, "re_pos", false);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_instant_btn(Hashtable map)
    {
        // Instant finish uses upgrade type 1, or 2 when the build status is 4 or 5. The same value
        // goes to FreeMap, the obstacle-clear request or the build request.
        int upgrade_type = 1;
        if (m_building_detail.m_build_status == 5 ||
            m_building_detail.m_build_status == 4)
        {
            upgrade_type = 2;
        }

        // For a new building, the gem cost is checked locally. A shortfall raises error 20009
        // through the system error action; otherwise placement is handed to FreeMap like the
        // upgrade button.
        if (m_is_create)
        {
            int total_gems = UserData.GetGems();

            if (total_gems < m_building_detail.m_building_gem_cost)
            {
                Hashtable hash_param = new Hashtable();
                hash_param.Add("err_code", 20009);
                MsgManager.Broadcast(MsgHelper.Action("system", "action_sync_request_err"), hash_param);
            }
            else
            {
                Hashtable param = new Hashtable();
                param.Add("building_detail", m_building_detail);

                param.Add("upgrade_type", upgrade_type);

                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_building"), param);

                MdUtil.CloseAllWindow(string.Empty);
            }
        }
        else
        {
            // Obstacles skip the gem and resource checks. The awaited clear request closes the
            // window only on success.
            if (m_building_detail.m_type == 1)
            {
                MdNetParam mdnp = BuildingModel.RequestClearObstacle(m_building_detail, upgrade_type, m_building_detail.m_pos_id);
                yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
                int err_code = NetProtocol.GetErrCode(mdnp, true);
                if (err_code == 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                }
            }
            else
            {
                int total_gems = UserData.GetGems();

                if (total_gems < m_building_detail.m_building_gem_cost)
                {
                    Hashtable hash_param = new Hashtable();
                    hash_param.Add("err_code", 20009);
                    MsgManager.Broadcast(MsgHelper.Action("system", "action_sync_request_err"), hash_param);
                }
                else
                {
               

                    // A requirement fails only when its amount exceeds what is owned and its id
                    // matches the entry. Only the first five entries of the resource list are
                    // compared. For example, requirement id 3 needing 500 against entry id 3
                    // owning 300 clears the flag, while a matching entry owning 600 keeps it true.
                    ResourceListBrief recource_list_brief = ResourceModel.GetResourceListBrief();
                    bool HasEnoughResource = true;
                    for (int i = 0; i < m_building_detail.m_requirement.Count; i++)
                    {
                        for (int j = 0; j <= 4; j++)
                        {
                            Requirement requirement = m_building_detail.m_requirement[i];
                            if (requirement.m_require > recource_list_brief.m_resource_list[j].m_own)
                            {
                                if(m_building_detail.m_requirement[i].m_id == recource_list_brief.m_resource_list[j].m_id)
                                {
                                    HasEnoughResource = false; 
                                }      
                            }
                        }
                    }
                    
                    // On a shortfall, error 20008 is shown and the window closes, so no request is
                    // sent.
                    if (!HasEnoughResource)
                    {
                        Hashtable hash_1 = new Hashtable();
                        hash_1.Add("status", 0);
                        hash_1.Add("content", DocmData.GetErrorDesc(20008));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_1);
                        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                        yield break;
                    }

                    // Same masked asynchronous send as the upgrade button. The completion tip is
                    // queued unconditionally here because an instant build is expected to finish
                    // immediately.
                    Hashtable hash_param = new Hashtable();
                    hash_param.Add("status", 1);
                    MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_param);

                    yield return new WaitForSeconds(0.33f);
                    MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), hash_param);

                    MdNetParam mdnp = BuildingModel.RequestBuild(m_building_detail, upgrade_type, m_building_detail.m_pos_id);
                    NetProtocol.AsyncRequest(mdnp);
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                                    
                    MusicManager.Play(Enum_Music.wancheng.ToString(), true);
                    //immediately complete the upgrade
                    TipDetail tip_detail = new TipDetail();
                    // Music is 0 here instead of 51 as in the upgrade path, because the completion
                    // sound has just been played explicitly.
                    tip_detail.m_music = 0;
                    BuildingAttribute ba = BuildingModel.GetBuildingAttribute(m_building_detail.m_id);
                    int doc_id;
                    if (ba.m_without_level)
                    {
                        doc_id = 216;
                    }
                    else
                    {
                        doc_id = 3;
                    }

                    tip_detail.m_tip_type = 4;
                    tip_detail.m_icon_name = m_building_detail.m_icon_name;
                    tip_detail.m_content_type = 3;
                    tip_detail.m_title = DocmData.GetTipsNameLabel(doc_id);
                    tip_detail.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(doc_id),
                                                                m_building_detail.m_next_level + "&" + m_building_detail.m_name);
                    TipModel.AddTips(tip_detail);  
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Builds the collect effect parameters from the cached detail, not from pos_id, and hands them
    /// to the Effect window under "collect_effect_parma".
    /// </summary>
    private void PlayCollectEffect(int pos_id)
    {
        CollectEffectParam param = EffectModel.GetBuildingCollectParam(m_building_detail);

        Hashtable hash_table = new Hashtable();
        hash_table.Add("collect_effect_parma", param);

        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hash_table);
    }

    /// <summary>
    /// 点击取消按钮
    /// </summary>
    public IEnumerator action_cancel_btn(Hashtable map)
    {
        // Only a confirmation dialog is shown here. Cancellation runs in action_confirm_cancel
        // when the dialog's confirm action fires.
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 1);
        err_param.Add("content", DocmData.GetErrorDesc(10129));
        err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_confirm_cancel"));

        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        yield break;
    }

    /// <summary>
    /// 确认取消
    /// </summary>
    public IEnumerator action_confirm_cancel(Hashtable map)
    {
        // The error code is not checked. The main progress display is refreshed and the window
        // closes whatever the server answered.
        MdNetParam mdnp = ActionModel.RequestCancel(m_building_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        MsgManager.Broadcast(MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    /// <summary>
    /// 协助升级
    /// </summary>
    public IEnumerator action_help_upgrade_btn(Hashtable map)
    {
        // On success, the window stays open and re-renders through action_building_detail_refresh
        // with an empty table, so the cached detail is refreshed.
        MdNetParam mdnp = AllianceModel.RequestHelpSelf(m_building_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code == 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_building_detail_refresh"), new Hashtable());
        }
    }

    public IEnumerator action_free_btn(Hashtable map)
    {
        // The window closes after the free speed-up request returns, whether or not it succeeded.
        MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_building_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_speed_up_btn(Hashtable map)
    {

        // Hands the running action id to the SpeedUp window and closes this one. The two windows
        // are not shown together.
        Hashtable hash_table = new Hashtable();
        hash_table.Add("action_id", m_building_detail.m_action_id);
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_buy_item_btn(Hashtable map)
    {
        // The map must carry an int "item_id". The needed amount comes from an unmet requirement
        // with that id; it stays 0 if none matches, and the last match wins if several do.
        int item_id = (int)map["item_id"];
        int item_require_num = 0;
        foreach (Requirement req in m_building_detail.m_requirement)
        {
            if (!req.m_meeted && req.m_id == item_id)
            {
                item_require_num = req.m_require;
            }
        }

        Hashtable hash_table = new Hashtable();
        hash_table.Add("item_id", item_id);
        hash_table.Add("needed_num", item_require_num);

        // After a purchase in LevelUpItem, the callback reopens this window so the requirement
        // list reflects the new stock.
        hash_table.Add("buy_callback", MsgHelper.Action(m_cur_plugin, "action_requir_update_callback"));
        MsgManager.Broadcast(MsgHelper.Action("LevelUpItem", "action_open"), hash_table);
        yield break;
    }


    /// <summary>
    /// Reopens the window rather than refreshing in place. A create window resends its id and flag;
    /// otherwise the empty table makes action_open reuse m_pos and the building already there.
    /// </summary>
    public IEnumerator action_requir_update_callback(Hashtable map)
    {
        Hashtable param = new Hashtable();
        if(m_is_create)
        {
            param.Add("create", m_is_create);
            param.Add("id", m_building_detail.m_id);
            param.Add("is_building_area_max", m_is_building_area_max);
        }
        else
        {
            param.Clear();
        }
        
        MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_open"), param);
        yield break;
    }

    public IEnumerator action_building_help_info_btn(Hashtable map)
    {
        // Obstacles (type 1) have no help page, so the click is ignored for them. The id is boxed
        // as long in the table.
        if (m_building_detail.m_type != 1)
        {
            Hashtable hash_table = new Hashtable()
            {
                { "src_type", 1000 },
                { "id", (long)m_building_detail.m_id },
                { "lv", m_building_detail.m_level },
                { "building_pos", m_building_detail.m_pos_id },
            };
            MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        }
        yield break;
    }

    public IEnumerator action_building_img_btn(Hashtable map)
    {
        // Routed as a message, so the image button behaves exactly like the help info button,
        // including the type 1 check.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_building_help_info_btn"), new Hashtable());
        yield break;
    }

    public IEnumerator action_guide_btn(Hashtable map)
    {
        // The map must carry the clicked Transform. The name of its fourth ancestor is parsed by
        // Util.GetParamList; entry 0 is the guide type, entry 1 an id and entry 2 a level.
        Transform tran = (Transform)map["button"];

        List<string> param = Util.GetParamList(tran.parent.parent.parent.parent.name);

        int type = int.Parse(param[0]);

        // Type 3 opens the Resource window for that resource, with the required resource list and
        // a callback that reopens this window.
        if (type == 3)
        {
            // go to gain resource
            int resource_id = int.Parse(param[1]);
            Hashtable hash_param = new Hashtable();
            hash_param.Add("resource_id", resource_id);
            hash_param.Add("require_dic", DataUtil.GetRequireResourceIdList(m_building_detail.m_requirement, 1, false));
            hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_requir_update_callback"));
            MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);

            yield break;
        }

        // Type 0 is forwarded to action_buy_item_btn with the item id. Nothing after this is
        // reached for types 0 and 3.
        if (type == 0)
        {
            // go to gain item
            Hashtable hash_param = new Hashtable();
            int item_id = int.Parse(param[1]);
            hash_param.Add("item_id", item_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_item_btn"), hash_param);

            yield break;
        }

        // Every other type must supply a third entry; the level is read even when the switch
        // ignores it.
        int level = int.Parse(param[2]);

        // Maps the parsed type to a quest guide type. 8 becomes 103; 7 and 31 become 100 at level
        // 0 and 101 otherwise; anything else becomes -1. For example, "7" with level 0 gives 100.
        switch (int.Parse(param[0]))
        {
            case 8:
                type = 103;
                break;
            case 7:
                if (level == 0)
                {
                    type = 100;
                }
                else
                {
                    type = 101;
                }
                break;

            case 31:
                if (level == 0)
                {
                    type = 100;
                }
                else
                {
                    type = 101;
                }
                break;
            default:
                type = -1;
                break;
        }
        int id = int.Parse(param[1]);

        // For 100 and 101, entry 1 is treated as a building type and converted to the building's
        // id before being sent.
        if (type == 100 ||
            type == 101)
        {
            BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(id);
            id = ba.m_id;
        }

        // A level-0 target that already has a building being upgraded (its position is not -1)
        // switches to type 150. For example, 100 becomes 150 when such a building exists.
        if (type == 100)
        {
            int building_pos = BuildingModel.GetUpgradingBuildingPos(id);
            if (building_pos != -1)
            {
                type = 150;
            }
        }

        Hashtable hash_table = new Hashtable();
        hash_table.Add("quest_guide_type", type);
        hash_table.Add("id", id);
        MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), hash_table);
        // go to gain building

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable map)
    {
        // Returns to the window that opened this one, passing the building position. This is
        // skipped for create windows or when no caller name was given; this window always closes.
        if (!string.IsNullOrEmpty(m_window_name) && !m_is_create)
        {
            Hashtable param = new Hashtable();
            param.Add("building_pos", m_building_detail.m_pos_id);

            MsgManager.Broadcast(MsgHelper.Action(m_window_name, "action_open"), param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // Closing only passes the map to RenderView, which is expected to handle the close for the
        // view.
        RenderView(map);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    IEnumerator action_help_info_btn(Hashtable hash_param)
    {
        // Same help table as action_building_help_info_btn but without the type 1 check, so it
        // also opens for obstacles.
        Hashtable hash_table = new Hashtable()
        {
            { "src_type", 1000 },
            { "id", (long)m_building_detail.m_id },
            { "lv", m_building_detail.m_level },
            { "building_pos", m_building_detail.m_pos_id },
        };
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
}
