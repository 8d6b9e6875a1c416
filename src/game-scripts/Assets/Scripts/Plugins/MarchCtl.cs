/*
 * Drives the march window: opening it picks the list page or the detail page by broadcasting a
 * refresh message back to this same "March" plugin, and the refresh handlers load actions from the
 * models, attach them to the map and call RenderView. Button handlers recover an action id from
 * the clicked transform's name, or from m_cur_action_id on the detail page. They then open
 * speed-up, recall-prompt, rally-war or world-map views through MsgManager broadcasts. Recall
 * prompts call back here, send a network request chosen by action type, and refresh the list on
 * success. Between messages the class keeps the current action id, the page to return to and a
 * one-shot close callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MarchCtl : WindowBaseCtl
{
    /// <summary>
    /// Action shown by the detail page and used by every detail button. A list-item click or a
    /// detail refresh carrying ACTION_ID sets it; a refresh without that key shows the last action
    /// again.
    /// </summary>
    private long m_cur_action_id = 0;
    /// <summary>
    /// The march list as last loaded by the list refresh.
    /// </summary>
    private List<ActionDetail> m_march_list = new List<ActionDetail>();
    /// <summary>
    /// Decides re_pos after a successful recall. It is true only when the open message carried
    /// OPEN_FROM_TROOP_POP as true, and it resets to false on every open without that key.
    /// </summary>
    private bool m_open_from_troop_pop = false;
    /// <summary>
    /// Message name broadcast when the window closes through the back button, or through detail
    /// back with no page to return to. It is cleared after sending, so it fires at most once per
    /// value stored.
    /// </summary>
    private string m_detail_close_callback = string.Empty;
    /// <summary>
    /// Page that the detail back button returns to; NONE_PAGE makes detail back close the window.
    /// </summary>
    private MARCH_PAGE m_switch_back = MARCH_PAGE.NONE_PAGE; 
    private Coord m_coord = new Coord();

    /// <summary>
    /// Runs only the base initialisation; no march-specific setup happens here.
    /// </summary>
    public override IEnumerator action_init (Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
        yield break;
    }

    public override IEnumerator action_open (Hashtable map)
    {
        // The base open finishes before the view renders and before any refresh message is sent.
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    
        // Renders with the raw open map; the page content arrives afterwards through the refresh
        // broadcast below.
        RenderView(map);

        // Default page when the map has no PAGE_STATUS; the switch also falls back to the list for
        // any other value.
        MARCH_PAGE page_status = MARCH_PAGE.MARCH_LIST_PAGE;
        Hashtable param = new Hashtable();

        if (map.ContainsKey(AA.PAGE_STATUS))
        {
            // The value is unboxed as int before the enum cast, so the map must hold an int here,
            // not a boxed MARCH_PAGE.
            page_status = (MARCH_PAGE)(int)map [AA.PAGE_STATUS];
        }

        // SWITCH_BACK_PAGE and ACTION_ID are forwarded only to the detail refresh; the list
        // refresh receives null.
        if (map.ContainsKey (AA.SWITCH_BACK_PAGE))
        {
            param.Add (AA.SWITCH_BACK_PAGE, (MARCH_PAGE)(int)map [AA.SWITCH_BACK_PAGE]);
        }

        if (map.ContainsKey (AA.ACTION_ID))
        {
            param.Add (AA.ACTION_ID, (long)map [AA.ACTION_ID]);
        }

        // Stored in a field instead of being forwarded, because it is used when the window closes,
        // not during refresh.
        if (map.ContainsKey (AA.DETAIL_CLOSE_CALLBACK))
        {
            m_detail_close_callback = (string)map [AA.DETAIL_CLOSE_CALLBACK];
        }

        if (map.ContainsKey (AA.OPEN_FROM_TROOP_POP))
        {
            m_open_from_troop_pop = (bool)map [AA.OPEN_FROM_TROOP_POP];
        } else
        {
            m_open_from_troop_pop = false;
        }

        // The page is chosen by broadcasting to this plugin rather than by a direct call, so the
        // refresh runs as its own handled action. For example, PAGE_STATUS MARCH_DETAIL_PAGE with
        // ACTION_ID 7 sends the detail refresh with {ACTION_ID: 7}.
        switch (page_status)
        {
            case MARCH_PAGE.MARCH_LIST_PAGE:
                MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_LIST_PAGE), null);
                break;

            case MARCH_PAGE.MARCH_DETAIL_PAGE:
                MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_DETAIL_PAGE), param);
                break;

            default:
                MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_LIST_PAGE), null);
                break;
        }

        yield break;   
    }

    public override IEnumerator action_close (Hashtable map)
    {
        // Close only re-renders with the given map; m_switch_back and m_cur_action_id keep their
        // values.
        RenderView(map);

        yield break;
    }

    public IEnumerator action_back_btn(Hashtable map)
    {
        // Close is requested first, then the stored callback is sent and cleared, so a second back
        // press does not resend it.
        MsgManager.Broadcast (MsgHelper.Action ("March", "action_close"), null);
        if (!string.IsNullOrEmpty (m_detail_close_callback))
        {
            MsgManager.Broadcast (m_detail_close_callback, null);
            m_detail_close_callback = string.Empty;
        }

        yield break;
    }

    public IEnumerator action_march_detail_back_btn(Hashtable map)
    {
        switch_back_page ();

        yield break;
    }

    /// <summary>
    /// Chooses where detail back leads from m_switch_back. A detail refresh sent with null reuses
    /// the m_cur_action_id and m_switch_back already stored.
    /// </summary>
    private void switch_back_page()
    {
        switch (m_switch_back)
        {
            case MARCH_PAGE.MARCH_LIST_PAGE:
                MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_LIST_PAGE), null);
                break;

            case MARCH_PAGE.MARCH_DETAIL_PAGE:
                MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_DETAIL_PAGE), null);
                break;

            // With no page to return to, back acts as closing. Unlike action_back_btn, this path
            // sends the stored callback before the close message.
            case MARCH_PAGE.NONE_PAGE:
                if (!string.IsNullOrEmpty (m_detail_close_callback))
                {
                    MsgManager.Broadcast (m_detail_close_callback, null);
                    m_detail_close_callback = string.Empty;
                }
                MsgManager.Broadcast (MsgHelper.Action ("March", "action_close"), null);
                break;

            default:
                Debug.LogError ("MARCH_PAGE error when switch back page!");
                break;
        }
    }

    /// <summary>
    /// Reloads the march list from ActionModel with argument 0 and renders it. re_pos defaults to
    /// true when the map has no RE_POS; speed-up passes RE_POS false through its callback param.
    /// </summary>
    private IEnumerator action_refresh_march_list_page(Hashtable map)
    {
        m_march_list = ActionModel.GetMarchList(0);
        bool re_pos = true;
        if (map.ContainsKey(AA.RE_POS))
        {
            re_pos = (bool)map [AA.RE_POS];
        }
        // The list and the flag go into the same map that is passed on to RenderView.
        AddParam(map, AA.MARCH_LIST, m_march_list);
        AddParam(map, "re_pos", re_pos);

        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Returns a new list where each action matching IsRallyReinforceAction is replaced by its
    /// rally main action when the lookup gives a valid id. All other items, and reinforcements
    /// without a valid main action, are kept, so count and order never change.
    /// </summary>
    private List<ActionDetail> GetFilterActionList(List<ActionDetail> ad_list)
    {
        List<ActionDetail> filter_list = new List<ActionDetail>();
        for (int i = 0; i < ad_list.Count;  i++)
        {
            ActionDetail item = ad_list[i];
            if (IsRallyReinforceAction(item))
            {
                ActionDetail main_detail = RallyWarModel.GetRallyMainActionForReinforce(item.m_action_id, 0);
                if (main_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
                {
                    item = main_detail;
                }
            }
            filter_list.Add(item);
        }
        return filter_list;
    }

    /// <summary>
    /// True only when the action type is 25 and the status is 8 at the same time.
    /// </summary>
    private bool IsRallyReinforceAction(ActionDetail ad)
    {
        return ad.m_action_type == 25 &&
               ad.m_action_status == 8;
    }

    /// <summary>
    /// Builds the detail page. The stored back page and action id change only when their keys are
    /// present, so a refresh without them shows the previous action again.
    /// </summary>
    private IEnumerator action_refresh_march_detail_page(Hashtable map)
    {
        if (map.ContainsKey (AA.SWITCH_BACK_PAGE))
        {
            m_switch_back = (MARCH_PAGE)(int)map [AA.SWITCH_BACK_PAGE];
        }

        if (map.ContainsKey (AA.ACTION_ID))
        {
            m_cur_action_id = (long)map [AA.ACTION_ID];
        }

        // Looked up in ActionModel first; if that yields the invalid id, the same id is looked up
        // through MapModel.GetMapAction.
        ActionDetail cur_action = ActionModel.GetActionDetail (m_cur_action_id, 4);
        if (cur_action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            cur_action = MapModel.GetMapAction (m_cur_action_id);
        }

        // Set to true only when the action's source user id equals the local player's id; the view
        // receives it as IS_SELF_ACTION.
        bool is_self_action = true;

        PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
        if (cur_action.m_source_user_id == user_info.m_user_id)
        {
            is_self_action = true;
        } else
        {
            is_self_action = false;
        }

        // If neither lookup finds the id, the window is closed instead of rendering a detail page.
        if (cur_action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            MsgManager.Broadcast (MsgHelper.Action ("March", "action_close"), null);
        } else
        {
            AddParam (map, AA.MARCH_DETAIL, cur_action);
            AddParam (map, AA.IS_SELF_ACTION, is_self_action);
            RenderView (map);
        }

        yield break;
    }
        

    /// <summary>
    /// List item click. The item's transform name is split by Util.GetParamList with the action id
    /// first, and long.Parse throws if that part is not numeric. Setting m_switch_back to the list
    /// makes detail back return there.
    /// </summary>
    private IEnumerator action__d__d_march_item (Hashtable map)
    {
        Transform item_tran = (Transform)map [AA.BUTTON];
        List<string> param = Util.GetParamList (item_tran.name);
        m_cur_action_id = long.Parse (param [0]);
        m_switch_back = MARCH_PAGE.MARCH_LIST_PAGE;

        // Sent with null so the detail refresh reads the fields just set.
        MsgManager.Broadcast (MsgHelper.Action ("March", AA.ACTION_REFRESH_MARCH_DETAIL_PAGE), null);

        yield break;
    }

    /// <summary>
    /// The action id sits in the name of the transform four parents above the button, so a change
    /// to that hierarchy breaks this lookup.
    /// </summary>
    private IEnumerator action_speed_up_btn (Hashtable map)
    {
        Transform item_tran = (Transform)map [AA.BUTTON];
        List<string> param = Util.GetParamList (item_tran.parent.parent.parent.parent.name);
        long cur_action_id = long.Parse (param [0]);

        ActionDetail action = ActionModel.GetActionDetail (cur_action_id, 0);

        // Speed-up opens only for status 0 or 2; other statuses do nothing.
        if (action.m_action_status == 0 || action.m_action_status == 2)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add(AA.ACTION_ID, cur_action_id);
            // SpeedUp gets the list refresh as its callback, with RE_POS false in CALLBACK_PARAM,
            // so that refresh uses false instead of its default true.
            hash_table.Add(AA.ACTION_CALLBACK, MsgHelper.Action("March", AA.ACTION_REFRESH_MARCH_LIST_PAGE));

            Hashtable callback_param = new Hashtable();
            callback_param.Add (AA.RE_POS, false);
            hash_table.Add (AA.CALLBACK_PARAM, callback_param);

            MsgManager.Broadcast (MsgHelper.Action("SpeedUp", "action_open"), hash_table);
        }

        yield break;
    }

    /// <summary>
    /// Opens ForgeUnlockEquipGride with STATUS 1, ITEM_ID 306 and the action id, and names
    /// action_recall_use_gem_succ_callback on m_cur_plugin as its CALL_BACK.
    /// </summary>
    private IEnumerator action_recall_use_gem_btn (Hashtable map)
    {
        Transform item_tran = (Transform)map[AA.BUTTON];
        List<string> param = Util.GetParamList(item_tran.parent.parent.parent.parent.name);
        long cur_action_id = long.Parse(param [0]);

        Hashtable cbk_param = new Hashtable();
        cbk_param.Add(AA.STATUS, 1);
        cbk_param.Add(AA.ACTION_ID, cur_action_id);
        cbk_param.Add(AA.CALL_BACK, MsgHelper.Action(m_cur_plugin, "action_recall_use_gem_succ_callback"));
        cbk_param.Add(AA.ITEM_ID, 306);

        MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"), cbk_param);

        yield break;
    }

    /// <summary>
    /// Shared result handler for the list and detail gem recall buttons.
    /// </summary>
    private IEnumerator action_recall_use_gem_succ_callback (Hashtable map)
    {
        // Without ACTION_ID, the invalid id is passed on unchanged to the lookup and the request.
        long cur_action_id = ActionDetail.INVALID_ACTION_ID;
        if (map.Contains (AA.ACTION_ID))
        {
            cur_action_id = (long)map [AA.ACTION_ID];
        }

        int recall_type = 0;
        if (map.ContainsKey (AA.RECALL_TYPE))
        {
            recall_type = (int)map [AA.RECALL_TYPE];
        }

        // By default the request carries item 306 and price 0. RECALL_TYPE 1 sends item -1 and
        // item 306's sale price instead; for example, a sale price of 50 gives (id, -1, 50).
        int item_id = 306;
        int price = 0;

        if (recall_type == 1)
        {
            item_id = -1;
            price = ItemModel.GetItemById(306).m_sale_price;
        }

        ActionDetail action = ActionModel.GetActionDetail (cur_action_id, 0);

        MdNetParam net_param;
        // The request depends on action type: 24 or 40 dismiss the rally, 25 recalls from the
        // rally together with its main action, and anything else uses the plain ActionModel
        // recall.
        if (action.m_action_type == 24 ||
            action.m_action_type == 40)
        {
            net_param = RallyWarModel.RequestRallyDismiss (cur_action_id, item_id, price);
        } else
        if (action.m_action_type == 25)
        {
            // Type 25 also needs the main rally action's id, looked up here with second argument
            // 2.
            ActionDetail main_action = RallyWarModel.GetRallyMainActionForReinforce (cur_action_id, 2);
            net_param = RallyWarModel.RequestRallyRecall(cur_action_id, 
                                                         main_action.m_action_id, 
                                                         item_id, 
                                                         price);
        } else
        {
            net_param = ActionModel.RequestReCall (cur_action_id, item_id, price);
        }

        // The coroutine waits for the request to finish before it reads the error code.
        yield return StartCoroutine (NetProtocol.SyncRequest (net_param));

        int err_code = NetProtocol.GetErrCode (net_param);
        // Only error code 0 refreshes the list; any other code leaves the view unchanged, and this
        // method shows nothing.
        if (err_code == 0)
        {
            // re_pos is false unless the window was opened from TroopPop.
            bool re_pos = false;
            if (m_open_from_troop_pop)
            {
                re_pos = true;
            }
            Hashtable hash_param = new Hashtable();
            hash_param.Add ("re_pos", re_pos);
            MsgManager.Broadcast (MsgHelper.Action ("March", "action_refresh_march_list_page"), hash_param);
        }
    }

    /// <summary>
    /// List recall without an item. The action type comes from the second name parameter, not from
    /// a model; int.Parse throws if that parameter is missing or not numeric.
    /// </summary>
    private IEnumerator action_recall_use_noting_btn (Hashtable map)
    {
        Transform item_tran = (Transform)map[AA.BUTTON];
        List<string> param = Util.GetParamList(item_tran.parent.parent.parent.parent.name);
        long cur_action_id = long.Parse(param [0]);
        int action_type = int.Parse (param [1]);

        Hashtable call_back_param = new Hashtable();
        call_back_param.Add(AA.ACTION_ID, cur_action_id);

        Hashtable err_param = new Hashtable();
        err_param.Add(AA.BUTTON_NUM, 2);
        err_param.Add(AA.TITLE, DocmData.GetLabel(43079));
        // Type 42 gets content label 36019 and every other type gets 36018; the detail version
        // also checks the source user and types 24 and 40.
        if (action_type == 42)
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(36019));
        }
        else
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(36018));
        }
        err_param.Add(AA.LEFT_BTN_LB, DocmData.GetLabel(17));
        err_param.Add(AA.RIGHT_BTN_LB, DocmData.GetLabel(35));
        // Only the right button has a callback, and it returns the action id through
        // CALL_BACK_PARAM to action_recall_use_noting_succ_callback.
        err_param.Add(AA.RIGHT_CALLBACK, MsgHelper.Action(m_cur_plugin, "action_recall_use_noting_succ_callback"));
        err_param.Add(AA.CALL_BACK_PARAM, call_back_param);

        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);

        yield break;
    }

    /// <summary>
    /// Position button in the list; its action id is three parent levels up. TryParse leaves 0 on
    /// failure, and the id &gt; 0 check then makes the click do nothing.
    /// </summary>
    private IEnumerator action_march_list_pos_btn (Hashtable map)
    {
        Transform trans = (Transform)map [AA.BUTTON];
        List<string> param_list = Util.GetParamList (trans.parent.parent.parent.name);
        if (param_list.Count > 0)
        {
            long action_id = 0;
            long.TryParse (param_list [0], out action_id);
            if (action_id > 0)
            {
                // 取得行军详情
                ActionDetail action_detail = ActionModel.GetActionDetail (action_id, 4);

                // There are three outcomes. Status 0 or 2 opens TroopPop with the action. Status 8
                // closes all windows and opens RallyWar. Any other status closes all windows and
                // moves to the target coordinate on the target server.
                if (action_detail.m_action_status == 0 ||
                    action_detail.m_action_status == 2)
                {
                    Hashtable hash = new Hashtable ();
                    hash.Add (AA.ACTION, action_detail);
                    MsgManager.Broadcast (MsgHelper.Action ("TroopPop", "action_open"), hash);
                } else
                if (action_detail.m_action_status == 8)
                {
                    // RallyWar opens with status 1 when RallyWarModel has any defend entries and 0
                    // otherwise; page_state 0 and open_al false are fixed.
                    int status = 0;
                    //如果有被打该联盟的防守，则切换到被打的防守界面
                    if (RallyWarModel.GetRallyWarDefend().Count > 0)
                    {
                        status = 1;
                    } 
                    Hashtable hash = new Hashtable ();

                    hash.Add ("page_state", 0);
                    hash.Add ("status", status);
                    hash.Add ("open_al", false);

                    MdUtil.CloseAllWindow (string.Empty);
                    MsgManager.Broadcast (MsgHelper.Action ("RallyWar", "action_open"), hash);
                } else
                {
                    Coord coord = action_detail.m_target_crood;
                    MdUtil.CloseAllWindow (string.Empty);
                    MdUtil.SwitchToWorldMap (action_detail.m_target_sid, coord.m_x, coord.m_y);
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Detail version of the position button, driven by m_cur_action_id; nothing happens while it
    /// is 0 or below. Its world-map branch calls the overload that takes coordinates and flags,
    /// without a server id.
    /// </summary>
    private IEnumerator action_detail_pos_btn (Hashtable map)
    {
        if (m_cur_action_id > 0)
        {
            // 取得行军详情
            ActionDetail action_detail = ActionModel.GetActionDetail (m_cur_action_id, 4);

            if (action_detail.m_action_status == 0 ||
                action_detail.m_action_status == 2)
            {
                Hashtable hash = new Hashtable ();
                hash.Add (AA.ACTION, action_detail);
                MsgManager.Broadcast (MsgHelper.Action ("TroopPop", "action_open"), hash);
            } else
            if (action_detail.m_action_status == 8)
            {
                int status = 0;
                //如果有被打该联盟的防守，则切换到被打的防守界面
                if (RallyWarModel.GetRallyWarDefend().Count > 0)
                {
                    status = 1;
                }
                Hashtable hash = new Hashtable ();

                hash.Add ("page_state", 0);
                hash.Add ("status", status);
                hash.Add ("open_al", false);

                MdUtil.CloseAllWindow (string.Empty);
                MsgManager.Broadcast (MsgHelper.Action ("RallyWar", "action_open"), hash);
            } else
            {
                Coord coord = action_detail.m_target_crood;

                MdUtil.CloseAllWindow (string.Empty);
                MdUtil.SwitchToWorldMap (coord.m_x, coord.m_y, false, false, false);
            }
        }

        yield break;
    }

    /// <summary>
    /// Same as the list gem button but takes the action id from m_cur_action_id, so a detail
    /// refresh must have set it first.
    /// </summary>
    private IEnumerator action_detail_recall_use_gem_btn (Hashtable map)
    {
        Hashtable cbk_param = new Hashtable();
        cbk_param.Add(AA.STATUS, 1);
        cbk_param.Add(AA.ACTION_ID, m_cur_action_id);
        cbk_param.Add(AA.CALL_BACK, MsgHelper.Action(m_cur_plugin, "action_recall_use_gem_succ_callback"));
        cbk_param.Add(AA.ITEM_ID, 306);

        MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"), cbk_param);

        yield break;
    }

    /// <summary>
    /// Content label is chosen in this order: type 42 from the local user gives 36019, type 42 from
    /// anyone else gives 36021, types 24 and 40 give 43083, and everything else gives 36018. For
    /// example, type 40 gives 43083.
    /// </summary>
    private IEnumerator action_detail_recall_use_noting_btn (Hashtable map)
    {
        ActionDetail action = ActionModel.GetActionDetail (m_cur_action_id, 4);

        Hashtable call_back_param = new Hashtable();
        call_back_param.Add(AA.ACTION_ID, m_cur_action_id);

        Hashtable err_param = new Hashtable();
        err_param.Add(AA.BUTTON_NUM, 2);
        err_param.Add(AA.TITLE, DocmData.GetLabel(43079));
        if (action.m_action_type == 42 &&
            action.m_source_user_id == UserData.GetUserId())
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(36019));
        }
        else if (action.m_action_type == 42)
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(36021));
        }
        else
        if (action.m_action_type == 24 ||
            action.m_action_type == 40)
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(43083));
        }else
        {
            err_param.Add(AA.CONTENT, DocmData.GetLabel(36018));
        }
        err_param.Add(AA.LEFT_BTN_LB, DocmData.GetLabel(17));
        err_param.Add(AA.RIGHT_BTN_LB, DocmData.GetLabel(35));
        err_param.Add(AA.RIGHT_CALLBACK, MsgHelper.Action(m_cur_plugin, "action_recall_use_noting_succ_callback"));
        err_param.Add(AA.CALL_BACK_PARAM, call_back_param);

        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);

        yield break;
    }

    /// <summary>
    /// Opens SpeedUp only for status 0 or 2, with the detail refresh as callback and no callback
    /// param, so that refresh reuses the stored m_cur_action_id.
    /// </summary>
    private IEnumerator action_detail_speed_up_btn (Hashtable map)
    {
        // 取得行军详情
        ActionDetail action = ActionModel.GetActionDetail (m_cur_action_id, 4);
        if (action.m_action_status == 0 ||
            action.m_action_status == 2)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add(AA.ACTION_ID, action.m_action_id);
            hash_table.Add(AA.ACTION_CALLBACK, MsgHelper.Action("March", AA.ACTION_REFRESH_MARCH_DETAIL_PAGE));

            MsgManager.Broadcast (MsgHelper.Action ("SpeedUp", "action_open"), hash_table);
        }

        yield break;
    }

    /// <summary>
    /// Confirmed recall without an item: the rally and plain requests get item -1 and price 0.
    /// Types 41 and 42 instead go to ManorModel with the looked-up action's own id, a path the gem
    /// callback does not have.
    /// </summary>
    private IEnumerator action_recall_use_noting_succ_callback (Hashtable map)
    {
        long cur_action_id = ActionDetail.INVALID_ACTION_ID;
        if (map.Contains (AA.ACTION_ID))
        {
            cur_action_id = (long)map [AA.ACTION_ID];
        }

        ActionDetail action = ActionModel.GetActionDetail (cur_action_id, 0);

        MdNetParam net_param;
        if (action.m_action_type == 24 ||
            action.m_action_type == 40)
        {
            net_param = RallyWarModel.RequestRallyDismiss (cur_action_id, 
                                                           -1, 
                                                           0);
        } else
        if (action.m_action_type == 25)
        {
            ActionDetail main_action = RallyWarModel.GetRallyMainActionForReinforce (cur_action_id, 2);
            net_param = RallyWarModel.RequestRallyRecall(cur_action_id, 
                                                         main_action.m_action_id, 
                                                         -1, 
                                                         0);
        } else
        if (action.m_action_type == 41)
        {
            net_param = ManorModel.RequestRecallReinforce (action.m_action_id);
        } else
        if (action.m_action_type == 42)
        {
            net_param = ManorModel.RequestRecallDragon (action.m_action_id);
        } else
        {
            net_param = ActionModel.RequestReCall (cur_action_id, 
                                                   -1, 
                                                   0);
        }

        // As in the gem callback, the list refreshes only after the request completes with code 0.
        yield return StartCoroutine (NetProtocol.SyncRequest (net_param));

        int err_code = NetProtocol.GetErrCode (net_param);
        if (err_code == 0)
        {
            bool re_pos = false;
            if (m_open_from_troop_pop)
            {
                re_pos = true;
            }
            Hashtable hash_param = new Hashtable();
            hash_param.Add ("re_pos", re_pos);
            MsgManager.Broadcast (MsgHelper.Action ("March", "action_refresh_march_list_page"), hash_param);
        }

        yield break;
    }

    /// <summary>
    /// The location text is parsed by Util.StringToKindomCoords into a coordinate, and through ref
    /// into a server id that starts at 0.
    /// </summary>
    private IEnumerator action_march_list_location (Hashtable map)
    {
        string location = (string)map [AA.MARCH_LIST_LOCATION];
        int sid = 0;
        Coord coord = Util.StringToKindomCoords (location, ref sid);
        SwitchToWorldMap (coord, sid);

        yield break;
    }

    private IEnumerator action_detail_info_target_loc (Hashtable map)
    {
        string location = (string)map [AA.DETAIL_INFO_TARGET_LOC];
        int sid = 0;
        Coord coord = Util.StringToKindomCoords (location, ref sid);
        SwitchToWorldMap (coord, sid);

        yield break;
    }

    /// <summary>
    /// Shared by both location handlers. It closes every window before moving the world map to the
    /// given server and coordinate.
    /// </summary>
    private void SwitchToWorldMap (Coord coord, int server_id)
    {
        List<string> params_list = new List<string>();

        MdUtil.CloseAllWindow (string.Empty);
        MdUtil.SwitchToWorldMap(server_id, coord.m_x, coord.m_y, true, false);
    }
}
