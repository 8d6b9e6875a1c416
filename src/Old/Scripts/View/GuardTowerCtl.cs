/*
 * Runs the watchtower window, which has two tabs: hostile actions heading to the player and
 * friendly reinforcements or transports. m_page_status remembers the active tab, so warning
 * updates rebuild the right list. Opening a detail row stores that action's coordinates and server
 * ids, which the from and to buttons later use to jump to the world map. Init must be called once
 * to forward system attack-warning messages to action_attack_warning_update.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class GuardTowerCtl : BuildingBaseCtl {

    /// <summary>
    /// Coordinates and server ids of the last opened detail, read by action_from_xy_desc and
    /// action_to_xy_desc; reinforcement and transport details set only the source pair.
    /// </summary>
    Coord m_source_crood;
    Coord m_target_crood;
    int m_source_sid;
    int m_target_sid;

    /// <summary>
    /// Active tab as a GUARD_TOWER_PAGE_STATUS value; it decides which list
    /// action_attack_warning_update rebuilds.
    /// </summary>
    int m_page_status;

    /// <summary>
    /// Static registration: the system attack-warning message is forwarded to this controller's
    /// update action.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener("system:" + MsgHelper.action_attack_warning_update, MsgHelper.Action("GuardTower", MsgHelper.action_attack_warning_update), false);
    }
    public override IEnumerator action_open(Hashtable hash_param)
    {
        // When the caller gives no position, the watchtower building's position is added before
        // base.action_open runs.
        if (!hash_param.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType((int)Building.Type.WATCH_TOWER);
            hash_param.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(hash_param));

        int incoming_attack_count = WatchTowerModel.GetUnfriendlyList().Count;
        int reinforce_transport_count = WatchTowerModel.GetFriendlyList().Count;

        // An explicit "status" wins. Otherwise the reinforcement tab opens only when there are no
        // hostile actions and at least one friendly one: 0 hostile and 2 friendly opens
        // reinforcement, while 1 and 2, or 0 and 0, open the incoming attack tab.
        if (hash_param.ContainsKey("status"))
        {
            AddParam(hash_param, "status", (int)hash_param["status"]);
            m_page_status = (int)hash_param["status"];
        }
        else
        {
            if (incoming_attack_count <= 0 && reinforce_transport_count > 0)
            {
                AddParam(hash_param, "status", (int)GUARD_TOWER_PAGE_STATUS.REINFORCEMENT_TRANSPORT);
                m_page_status = (int)GUARD_TOWER_PAGE_STATUS.REINFORCEMENT_TRANSPORT;
            }
            else
            {
                AddParam(hash_param, "status", (int)GUARD_TOWER_PAGE_STATUS.INCOMING_ATTACK);
                m_page_status = (int)GUARD_TOWER_PAGE_STATUS.INCOMING_ATTACK;
            }
        }

        // m_building_detail is read only after the base open has completed.
        int guard_tower_level = m_building_detail.m_level;
        AddParam(hash_param, "guard_tower_level", guard_tower_level);

        RenderView(hash_param);

        yield break;
    }

    /// <summary>
    /// Renders the close first, then returns the base close enumerator instead of running it
    /// inline.
    /// </summary>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        return base.action_close(hash_param);
    }

    /// <summary>
    /// Rebuilds only the active tab's list, but always sends both counts and the page status.
    /// </summary>
    IEnumerator action_attack_warning_update(Hashtable hash_param)
    {
        int incoming_attack_count = WatchTowerModel.GetUnfriendlyList().Count;
        int reinforce_transport_count = WatchTowerModel.GetFriendlyList().Count;

        if (m_page_status == (int)GUARD_TOWER_PAGE_STATUS.INCOMING_ATTACK)
        {
            GetIncomingAttackList(hash_param);
        }
        else
        {
            GetReinforceTransportList(hash_param);
        }
        AddParam(hash_param, "incoming_attack_count", incoming_attack_count);
        AddParam(hash_param, "reinforce_transport_count", reinforce_transport_count);
        AddParam(hash_param, "page_status", m_page_status);

        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_guard_tower_page_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_close), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Switching tabs clears the incoming map's parameters before adding the new list, so earlier
    /// keys are not rendered again.
    /// </summary>
    IEnumerator action_incoming_attack_group_btn(Hashtable hash_param)
    {
        m_page_status = (int)GUARD_TOWER_PAGE_STATUS.INCOMING_ATTACK;
        
        ClearParam(hash_param);
        GetIncomingAttackList(hash_param);

        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_reinforce_transport_group_btn(Hashtable hash_param)
    {
        m_page_status = (int)GUARD_TOWER_PAGE_STATUS.REINFORCEMENT_TRANSPORT;
       
        ClearParam(hash_param);
        GetReinforceTransportList(hash_param);

        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Refreshes go through the tab button actions by broadcast, so a refresh behaves exactly like
    /// a tab click.
    /// </summary>
    IEnumerator action_refresh_incoming_attack_list(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_incoming_attack_group_btn), new Hashtable());
        yield break;
    }

    IEnumerator action_refresh_reinforce_transport_list(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_reinforce_transport_group_btn), new Hashtable());
        yield break;
    }

    /// <summary>
    /// The first parameter in the row's name is its action id. An unparsable id, or an action no
    /// longer in the ON_GOING state, is ignored and nothing is rendered.
    /// </summary>
    IEnumerator action__d_incoming_attack_list_item(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];

        List<string> param_list=Util.GetParamList(tran.name);
        long action_id = 0;
        if (long.TryParse(param_list[0], out action_id))
        {
            ActionDetail action_detail = ActionModel.GetActionDetail(action_id, (int)ACTION_STATE.ON_GOING);
            if (action_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                int guard_tower_level = m_building_detail.m_level;
                AddParam(hash_param, "action_detail", action_detail);
                AddParam(hash_param, "guard_tower_level", guard_tower_level);
                // Stored so the from and to buttons on the detail page can jump to these places.
                m_source_crood = action_detail.m_source_crood;
                m_target_crood = action_detail.m_target_crood;
                m_source_sid = action_detail.m_source_sid;
                m_target_sid = action_detail.m_target_sid;
                RenderView(hash_param);
            }
        }

        yield break;
    }

    IEnumerator action_more_info_item(Hashtable hash_param)
    {
        

        yield break;
    }

    /// <summary>
    /// Same as the attack detail, except only the source coordinate and server id are stored.
    /// </summary>
    IEnumerator action__d_reinforce_list_item(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(tran.name);
        long action_id = 0;
        if (long.TryParse(param_list[0], out action_id))
        {
            ActionDetail action_detail = ActionModel.GetActionDetail(action_id, (int)ACTION_STATE.ON_GOING);
            if (action_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                int guard_tower_level = m_building_detail.m_level;
                AddParam(hash_param, "action_detail", action_detail);
                AddParam(hash_param, "guard_tower_level", guard_tower_level);
                m_source_crood = action_detail.m_source_crood;
                m_source_sid = action_detail.m_source_sid;
                RenderView(hash_param);
            }
        }

        yield break;
    }

    IEnumerator action__d_transport_list_item(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(tran.name);
        long action_id = 0;
        if (long.TryParse(param_list[0], out action_id))
        {
            ActionDetail action_detail = ActionModel.GetActionDetail(action_id, (int)ACTION_STATE.ON_GOING);
            if (action_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                int guard_tower_level = m_building_detail.m_level;
                AddParam(hash_param, "action_detail", action_detail);
                AddParam(hash_param, "guard_tower_level", guard_tower_level);
                m_source_crood = action_detail.m_source_crood;
                m_source_sid = action_detail.m_source_sid;
                RenderView(hash_param);
            }
        }

        yield break;
    }

    /// <summary>
    /// The back buttons reopen the matching tab through its broadcast, which also refreshes the
    /// list.
    /// </summary>
    IEnumerator action_incoming_attack_detail_page_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_incoming_attack_group_btn), new Hashtable());
        yield break;
    }

    IEnumerator action_reinforce_details_page_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_reinforce_transport_group_btn), new Hashtable());
        yield break;
    }

    IEnumerator action_transport_details_page_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_reinforce_transport_group_btn), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Both list builders add both counts but only their own list.
    /// </summary>
    void GetIncomingAttackList(Hashtable hash_param)
    {
        List<ActionDetail> incoming_action_list = WatchTowerModel.GetUnfriendlyList();
        int incoming_attack_count = incoming_action_list.Count;
        List<ActionDetail> reinforce_list = WatchTowerModel.GetFriendlyList();
        int reinforce_transport_count = reinforce_list.Count;

        AddParam(hash_param, "incoming_action_list", incoming_action_list);
        AddParam(hash_param, "incoming_attack_count", incoming_attack_count);
        AddParam(hash_param, "reinforce_transport_count", reinforce_transport_count);
    }

    void GetReinforceTransportList(Hashtable hash_param)
    {
        List<ActionDetail> reinforce_transport_action_list = WatchTowerModel.GetFriendlyList();
        int reinforce_transport_count = reinforce_transport_action_list.Count;
        List<ActionDetail> action_list = WatchTowerModel.GetUnfriendlyList();
        int incoming_attack_count = action_list.Count;

        AddParam(hash_param, "reinforce_transport_action_list", reinforce_transport_action_list);
        AddParam(hash_param, "reinforce_transport_count", reinforce_transport_count);
        AddParam(hash_param, "incoming_attack_count", incoming_attack_count);
    }

    /// <summary>
    /// Jumps to the stored source, which also closes this window, then opens the tile details for
    /// that coordinate.
    /// </summary>
    IEnumerator action_from_xy_desc(Hashtable hash_param)
    {
        Coord coord = m_source_crood;

        SwitchToWorldMap(coord, m_source_sid);
        // 打开点击块的详情框
        Hashtable hash = new Hashtable();
        hash.Add("position_id", CityModel.CoordToId(coord));
        MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", MsgHelper.action_open), hash);

        yield break;
    }

    IEnumerator action_to_xy_desc(Hashtable hash_param)
    {
        Coord coord = m_target_crood;

        SwitchToWorldMap(coord, m_target_sid);
		// 打开点击块的详情框
		Hashtable hash = new Hashtable();
		hash.Add("position_id", CityModel.CoordToId(coord));
		MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", MsgHelper.action_open), hash);

        yield break;
    }

    /// <summary>
    /// Walks up from the button until an ancestor's name contains "_item" to find the row. It
    /// throws if no such ancestor exists or if the row's first parameter is not a number.
    /// </summary>
    IEnumerator action_item_from_xy_desc(Hashtable hash_param)
    {
        Transform button = ((Transform)hash_param["button"]);
        Transform m_item_root = button.parent;
        while (!m_item_root.name.Contains("_item"))
        {
            m_item_root = m_item_root.parent;
        }

        List<string> param = Util.GetParamList(m_item_root.name);
        ActionDetail ad = ActionModel.GetActionDetail(long.Parse(param[0]), (int)ACTION_STATE.ON_GOING);
        Coord coord = ad.m_source_crood;
		int sid = ad.m_source_sid;

        SwitchToWorldMap(coord, sid);
        // 打开点击块的详情框
        Hashtable hash = new Hashtable();
        hash.Add("position_id", CityModel.CoordToId(coord));
        MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", MsgHelper.action_open), hash);

        yield break;
    }

    IEnumerator action_item_to_xy_desc(Hashtable hash_param)
    {
        Transform button = ((Transform)hash_param["button"]);
        // The row is taken as exactly four levels above the button. This path only switches the
        // map and opens no tile details.
        Transform m_item_root = button.parent.parent.parent.parent;

        List<string> param = Util.GetParamList(m_item_root.name);
        ActionDetail ad = ActionModel.GetActionDetail(long.Parse(param[0]), (int)ACTION_STATE.ON_GOING);
        Coord coord = ad.m_target_crood;
        int sid = ad.m_target_sid;

        SwitchToWorldMap(coord, sid);
        yield break;
    }

    /// <summary>
    /// Moves the world map to the given server and coordinate, then closes the watchtower window.
    /// </summary>
    void SwitchToWorldMap(Coord coord, int sid)
    {
        MdUtil.SwitchToWorldMap(sid, coord.m_x, coord.m_y, true, false);
        MsgManager.Broadcast(MsgHelper.Action("GuardTower", MsgHelper.action_close), new Hashtable());
    }
}
