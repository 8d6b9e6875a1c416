/*
 * Drives the troop popup for one marching action. action_open first makes sure the world map of
 * the action's source server is showing, switching and then polling every 0.05 s if needed. It
 * then runs the base open, plays a march sound, asks the system plugin to follow the troop, picks
 * a page state and renders. m_action is replaced by a fresh lookup in action_refresh_window, which
 * the March detail and SpeedUp windows call back into. The recall flow goes through the
 * ForgeUnlockEquipGride window and comes back to action_recall_use_gem_succ_callback. The file
 * also holds the training speed-up and VIP stage unlock popups.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TroopPopCtl : WindowBaseCtl
{
    /// <summary>
    /// Action shown in the popup; button handlers read its id, and each refresh replaces it with
    /// the latest copy from ActionModel.
    /// </summary>
    private ActionDetail m_action;

    /// <summary>
    /// POP_PAGE_STATUS picked in action_open and kept so action_refresh_window can re-render the
    /// same page without deciding it again.
    /// </summary>
    private int m_page_state;

    /// <summary>
    /// True once the right world map is current; action_close skips the follow cancel and re-render
    /// while it is false, so a close that arrives during the map wait does not undo a follow that
    /// never started.
    /// </summary>
    private bool m_is_switch_scene_done;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // Closes open windows, passing this popup's window name, before any scene switch.
        MdUtil.CloseAllWindow("TroopPop_uiwindow");

        m_action = (ActionDetail)hash_param["action"];

        // A switch happens when the scene is not the world map, or when it is but shows another
        // server; the wait loop has no timeout and ends only when the scene is WorldMap and
        // CurrMapSvrId equals the source server id.
        if (SceneManager.GetCurScene() != "WorldMap")
        {
            m_is_switch_scene_done = false;
            MdUtil.SwitchToWorldMap(m_action.m_source_sid);
            while (true)
            {
                if ((SceneManager.GetCurScene() == "WorldMap") && (m_action.m_source_sid == MapModel.CurrMapSvrId))
                {
                    m_is_switch_scene_done = true;
                    break;
                }
                yield return new WaitForSeconds(0.05f);
            }
        }
        else if (SceneManager.GetCurScene() == "WorldMap")
        {
            if (MapModel.GetMapSvrId() != m_action.m_source_sid)
            {
                m_is_switch_scene_done = false;
                MdUtil.SwitchToWorldMap(m_action.m_source_sid);
                while (true)
                {
                    if ((SceneManager.GetCurScene() == "WorldMap") && (m_action.m_source_sid == MapModel.CurrMapSvrId))
                    {
                        m_is_switch_scene_done = true;
                        break;
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                // Same server already displayed, so no switch and no wait are needed.
                m_is_switch_scene_done = true;
            }
        }

        // The base open runs only after the map is ready, so the window is rendered over the
        // correct map.
        yield return StartCoroutine(base.action_open(hash_param));

        // An invalid id or a missing parameter closes the popup at once through the message bus;
        // by now m_is_switch_scene_done is true, so that close also cancels the troop follow.
        if ((m_action.m_action_id == ActionDetail.INVALID_ACTION_ID) || (null == m_action.m_param))
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        // m_param is cast to ActionParamMarch, and whether the march carries a dragon picks the
        // sound.
        ActionParamMarch apm = (ActionParamMarch)m_action.m_param;
        if (apm.m_has_dragon == false)
        {
            MusicManager.Play(Enum_Music.faqizhand.ToString());
        }
        else
        {
            MusicManager.Play(Enum_Music.dragon_march.ToString());
        }

        // Starts the map following this troop; action_close ends it with action_cancle_follow, and
        // action_refresh_window re-sends it with the updated action.
        Hashtable hash = new Hashtable();
        hash.Add("action", m_action);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_follow_troop"), hash);

        AddParam(hash_param, "action", m_action);

        // Example: another player's action for which CanSpeedRallyWar is true gets
        // ASSIST_RALLY_WAR_PAGE, which the view draws like the sender's page but with the cancel
        // button disabled; the player's own castle relocation gets OTHER_PAGE, which has no
        // buttons.
        if (m_action.m_source_user_id == UserData.GetUserId())
        {
            if (m_action.m_action_type != (int)ACTION_EVENT.RELOCATE_CASTLE)
            {
                m_page_state = (int)POP_PAGE_STATUS.SEND_PERSON_PAGE;
            }
            else
            {
                m_page_state = (int)POP_PAGE_STATUS.OTHER_PAGE;
            }
        }
        else if (RallyWarModel.CanSpeedRallyWar(m_action))
        {
            m_page_state = (int)POP_PAGE_STATUS.ASSIST_RALLY_WAR_PAGE;
        }
        else
        {
            m_page_state = (int)POP_PAGE_STATUS.OTHER_PAGE;
        }

        // The view reads both "action" and "page_state", so both must be added before RenderView.
        AddParam(hash_param, "page_state", m_page_state);

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        // Closed before the map switch finished, so there is no follow to cancel.
        if (m_is_switch_scene_done == false)
        {
            yield break;
        }

        MsgManager.Broadcast("system:action_cancle_follow", new Hashtable());

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Opens the March window on this action's detail page; when that detail closes it calls
    /// action_refresh_window, so the popup shows the action's new state.
    /// </summary>
    public IEnumerator action_detail_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("page_status", MARCH_PAGE.MARCH_DETAIL_PAGE);
        param.Add("action_id", m_action.m_action_id);
        param.Add("switch_back_page", MARCH_PAGE.NONE_PAGE);
        param.Add("detail_close_callback", MsgHelper.Action("TroopPop", "action_refresh_window"));
        param.Add("open_from_troop_pop", true);

        MsgManager.Broadcast(MsgHelper.Action("March", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Recall goes through the ForgeUnlockEquipGride window with status 1 and item 306; on success
    /// that window is expected to call action_recall_use_gem_succ_callback with the action id and
    /// an optional recall_type.
    /// </summary>
    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
        Hashtable cbk_param = new Hashtable();
        cbk_param.Add("status", 1);
        cbk_param.Add("action_id", m_action.m_action_id);
        cbk_param.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_recall_use_gem_succ_callback"));
        cbk_param.Add("item_id", 306);
        MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"), cbk_param);
        yield break;
    }

    public IEnumerator action_refresh_window(Hashtable hash_param)
    {
        // Re-reads the action by id, so status and end time reflect any speed-up or recall done in
        // another window.
        m_action = ActionModel.GetActionDetail(m_action.m_action_id, 4);
        // The popup closes when the action is gone or has left LEFT_TIME and RALLY_WAR, the two
        // statuses for which the view enables detail and speed-up.
        if ((m_action.m_action_id == ActionDetail.INVALID_ACTION_ID) ||
            ((m_action.m_action_status != (int)ACTION_STATUS.LEFT_TIME) && (m_action.m_action_status != (int)ACTION_STATUS.RALLY_WAR)))
        {
            MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
            yield break;
        }

        // The stored page state is reused so a refresh never moves the popup to another page.
        AddParam(hash_param, "action", m_action);
        AddParam(hash_param, "page_state", m_page_state);
        RenderView(hash_param);

        Hashtable hash = new Hashtable();
        hash.Add("action", m_action);
        MsgManager.Broadcast("system:action_follow_troop", hash);
        yield break;
    }

    /// <summary>
    /// Dragging on the background mask and tapping it (action_mask) both close the popup.
    /// </summary>
    public IEnumerator action_drag_mask(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_mask(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_destination_desc(Hashtable hash_param)
    {
        // Invoke defers the map jump by 0.1 s, so the close broadcast below is sent first;
        // m_action is still set when DelaySwitchToWorldMap runs because closing does not clear it.
        Invoke("DelaySwitchToWorldMap", 0.1f);
        MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        yield break;
    }

    private void DelaySwitchToWorldMap()
    {
        // Moves the world map to the action's target coordinates.
        MdUtil.SwitchToWorldMap(m_action.m_target_crood.m_x, m_action.m_target_crood.m_y, false);
    }

    public IEnumerator action_speed_up_btn(Hashtable hash_param)
    {
        // The SpeedUp window gets this popup's refresh action as its callback, so the bar and
        // timer pick up the new end time.
        Hashtable hash_table = new Hashtable();
        hash_table.Add("action_id", m_action.m_action_id);
        hash_table.Add("action_callback", MsgHelper.Action("TroopPop", "action_refresh_window"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Sends the recall that matches the action type and refreshes the popup when the server
    /// returns error code 0; a failed request leaves the popup unchanged.
    /// </summary>
    private IEnumerator action_recall_use_gem_succ_callback(Hashtable map)
    {
        long cur_action_id = ActionDetail.INVALID_ACTION_ID;
        if (map.Contains("action_id"))
        {
            // The value must be a boxed long; a boxed int here would throw InvalidCastException on
            // unboxing.
            cur_action_id = (long)(map["action_id"]);
        }

        int recall_type = 0;
        if (map.ContainsKey("recall_type"))
        {
            recall_type = (int)map["recall_type"];
        }

        int item_id = 306;
        int price = 0;

        // Example: recall_type 1 with a sale price of 500 for item 306 sends item_id -1 and price
        // 500; any other recall_type sends item 306 with price 0.
        if (recall_type == 1)
        {
            item_id = -1;
            price = ItemModel.GetItemById(306).m_sale_price;
        }

        ActionDetail action = ActionModel.GetActionDetail(cur_action_id);
        if (action.m_action_type == (int)ACTION_EVENT.RALLY_WAR)
        {
            // 战争分集结中和已集结两种,此接口处理的是集结中阶段
            MdNetParam net_param = RallyWarModel.RequestRallyDismiss(cur_action_id, item_id, price);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            int err_code = NetProtocol.GetErrCode(net_param, true);
            if (err_code == 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_window"), null);
            }
        }
        else if (action.m_action_type == (int)ACTION_EVENT.REINFORCE)
        {
            // A reinforcement is recalled together with the main rally action it helps, looked up
            // with the HELP type, and both ids go into the request.
            ActionDetail main_action = RallyWarModel.GetRallyMainActionForReinforce(cur_action_id, (int)RALLY_REINFORCE_HELP_TYPE.HELP);
            MdNetParam net_param = RallyWarModel.RequestRallyRecall(cur_action_id, main_action.m_action_id, item_id, price);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            int err_code = NetProtocol.GetErrCode(net_param, true);
            if (err_code == 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_window"), null);
            }
        }
        else
        {
            // Other action types use the plain recall request with the same item and price pair.
            MdNetParam net_param = ActionModel.RequestReCall(cur_action_id, item_id, price);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            int err_code = NetProtocol.GetErrCode(net_param, true);
            if (err_code == 0)
            {
                // The refresh re-reads the action and closes the popup if it is no longer pending.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_window"), null);
            }
        }
    }
}

/// <summary>
/// Controller for the training speed-up prompt: it renders only when the open parameters carry all
/// three keys, and the speed-up button closes the prompt before broadcasting the stored callback.
/// </summary>
public class TroopTrainingPopCtl : WindowBaseCtl
{
    private string m_speed_up_callback;

    private string m_cancel_callback;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        ClearParam(hash_param);

        // If any key is missing nothing is rendered and m_speed_up_callback keeps its value from
        // an earlier open.
        if (hash_param.ContainsKey("recommend_desc") 
            && hash_param.ContainsKey("speed_up_callback") 
            && hash_param.ContainsKey("cost_gems"))
        {
            m_speed_up_callback = (string)hash_param["speed_up_callback"];

            AddParam(hash_param, "recommend_desc", hash_param["recommend_desc"]);
            AddParam(hash_param, "cost_gems", hash_param["cost_gems"]);

            RenderView(hash_param);
        }

        yield return null;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield return null;
    }

    private IEnumerator action_speed_up_btn(Hashtable param)
    {
        ClearParam(param);

        // Closes first, then fires the callback with an empty table, and only if one was stored.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        if (m_speed_up_callback != null)
            MsgManager.Broadcast(m_speed_up_callback, new Hashtable());
        
        yield break;
    }

    private IEnumerator action_cancel_btn(Hashtable param)
    {
        ClearParam(param);

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    private IEnumerator action_close_btn(Hashtable param)
    {
        ClearParam(param);

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }
}

/// <summary>
/// Controller for the VIP stage unlock popup: open looks up the item and stores the callback
/// message; both action buttons send UnlockVipStage, broadcast the callback only on error code 0,
/// and close the popup either way.
/// </summary>
public class UnlockVipStagePopCtl : WindowBaseCtl
{
    private string m_callback;

    private Item m_item;

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // hash_param must hold "item_id" as a boxed int; if the key is missing, unboxing the null
        // value throws NullReferenceException.
        m_item = ItemModel.GetItemById((int)hash_param["item_id"]);
        m_callback = (string)hash_param["callback"];

        AddParam(hash_param, "item", m_item);

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_use_item_btn(Hashtable hash_param)
    {
        // Sends price 0, whereas the buy button sends the item's price; the view shows the owned
        // count or the gem cost depending on m_own.
        MdNetParam net_param = VipModel.UnlockVipStage(m_item.m_id, 0);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param, true);
        if (err_code == 0)
        {
            // The button's own hash_param is passed on to the callback.
            MsgManager.Broadcast(m_callback, hash_param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }

    public IEnumerator action_buy_and_use_btn(Hashtable hash_param)
    {
        MdNetParam net_param = VipModel.UnlockVipStage(m_item.m_id, m_item.m_price);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param, true);
        if (err_code == 0)
        {
            MsgManager.Broadcast(m_callback, hash_param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }
}

/// <summary>
/// View for the VIP stage unlock popup: init registers unlock_page as the only tab, and open plays
/// the tween and fills the item block from the "item" parameter.
/// </summary>
public class UnlockVipStagePopView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    private Item m_item = new Item();

    private TabGroup m_unlock_vip_stage_pop_window_tab_group = new TabGroup();

    private static string[] needAddWidgetObj = new string[] {
        "unlock_page"
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        // The tween animates the window root itself, both when opening and when closing.
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_unlock_vip_stage_pop_window_tab_group.AddTab(m_ui_container["unlock_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        m_item = (Item)hash_param["item"];

        int page_state = 0;

        switch (page_state)
        {
            case 0:
                SetUnlockPage(hash_param);
                break;

            default:
                break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        CancelInvoke();

        yield break;
    }

    private void SetUnlockPage(Hashtable hash_param)
    {
        m_unlock_vip_stage_pop_window_tab_group.SetTab("unlock_page");
        SetUnlockInfoRoot(hash_param);
    }

    private void SetUnlockInfoRoot(Hashtable hash_param)
    {
        m_ui_container["unlock_info_root"]["unlock_now_desc"].text = DocmData.GetEscLabel(12031, m_item.m_name);
        SetItemInfoRoot(hash_param);
    }

    private void SetItemInfoRoot(Hashtable hash_param)
    {
        m_ui_container["item_info_root"]["icon"].icon = m_item.m_icon_name;
        m_ui_container["item_info_root"]["name_desc"].text = m_item.m_name;
        m_ui_container["item_info_root"]["desc"].text = m_item.m_desc;

        // Example: m_own 0 and m_price 200 shows the not-have status with 200 as the gem cost;
        // m_own 3 shows the have status with 3 owned.
        if (m_item.m_own > 0)
        {
            m_ui_container["item_have_status"].SetTab();

            m_ui_container["own_num_lb"].text = m_item.m_own.ToString();
        }
        else
        {
            m_ui_container["item_not_have_status"].SetTab();

            m_ui_container["gems_cost_lb"].text = m_item.m_price.ToString();
        }
    }

    public void view_use_item_btn(Hashtable hash_param)
    {
    }

    public void view_close_btn(Hashtable hash_param)
    {
    }
}
