/*
 * Runs the popup shown when a world-map tile is selected. action_open turns the clicked position
 * into a tile, following a tile with m_city_heart_type 2 to its m_city_tile_id, and fills in its
 * alliance relation and belong type. It then does one of three things: hands off to the MapMonster
 * or MapNest window, closes itself on a repeated click, or renders. The change broadcasts
 * registered in action_init come back in through action_refresh and action_refresh_map. Every
 * button handler reads the shared m_mtb and m_coord that open set, and most validate through
 * IsMeetMarchBaseCondition. Most then broadcast another window's open, wait 0.1 seconds and
 * broadcast this window's own close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldmapTileCtl : WindowBaseCtl
{
    /// <summary>
    /// Coordinate of the tile being shown. After a redirect through m_city_tile_id it is the target
    /// tile's coordinate, not the clicked one. action_refresh and action_move_btn reuse it.
    /// </summary>
    Coord m_coord;
    /// <summary>
    /// Tile snapshot that the view renders and every button reads. action_refresh replaces it only
    /// when MapModel.IsMapTileChange reports a difference.
    /// </summary>
    MapTileBase m_mtb;
    /// <summary>
    /// Position id exactly as received in hash_param. Unlike m_coord it is not rewritten by the
    /// redirect, so CheckTileType and the render params pass the clicked id.
    /// </summary>
    int m_position_id;
    /// <summary>
    /// True only between a rendered open and action_close. Together with m_last_position_id it lets
    /// a second click on the same tile close the window.
    /// </summary>
    bool m_is_opened = false;
    /// <summary>
    /// The value -1 means there is no previous open to compare with. It is reset to -1 on close and
    /// on the toggle-close path, so the next click always opens.
    /// </summary>
    int m_last_position_id = -1;

    public override IEnumerator action_init(Hashtable map)
    {
        // The tip update goes straight to action_refresh. The title and alliance broadcasts below
        // go to action_refresh_map, which filters them by user id.
        MsgManager.AddListener(
                "data:action_svr_map_tip_update",
                MsgHelper.Action("WorldmapTile", "action_refresh"));

        // 更新其他玩家称号数据
        MsgManager.AddListener(
                MsgHelper.Action("data", "action_player_title_change"),
                MsgHelper.Action("WorldmapTile", "action_refresh_map"));

        // 联盟外交关系改变
        MsgManager.AddListener(
                MsgHelper.Action("data", "action_alliance_diplomacy_change"),
                MsgHelper.Action("WorldmapTile", "action_refresh_map"));

        // 调整职位
        MsgManager.AddListener(
                MsgHelper.Action("data", "action_alliance_pos_change"),
                MsgHelper.Action("WorldmapTile", "action_refresh_map"));

        // 踢出联盟
        MsgManager.AddListener(
                MsgHelper.Action("data", "action_alliance_kick_member"),
                MsgHelper.Action("WorldmapTile", "action_refresh_map"));

        // Listeners are registered before the base init runs. The base enumerator is returned
        // directly instead of being yielded.
        return base.action_init(map);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The base open finishes completely before this window reads any of its parameters.
        yield return StartCoroutine(base.action_open(hash_param));
        ClearParam(hash_param);
        // position_id is required and must hold a boxed int. A missing key gives null, and the
        // unboxing cast throws.
        m_position_id = (int) hash_param["position_id"];
        m_coord = CityModel.IdToCoord(m_position_id);
        m_mtb = MapModel.GetTile(m_coord);
        // A tile with m_city_heart_type 2 is never shown itself; the window shows the tile at its
        // m_city_tile_id instead. The redirect is followed one step only, with no loop.
        if(m_mtb.m_city_heart_type == 2)
        {
            m_coord = CityModel.IdToCoord(m_mtb.m_city_tile_id);
            m_mtb = MapModel.GetTile(m_coord);
        }
        // The relation is written into the tile object itself. UpdateTileBelongType takes it by
        // ref, so m_mtb can be reassigned before rendering.
        m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);
        // The guide-task completion check is skipped while a guide is running.
        if (!GuideModel.IsGuideing())
        {
            CheckWorldMapTile();
        }

        // 检查不同地形是否能让当前窗口处理
        if(CheckTileType())
        {
            // CheckTileType has already broadcast the other window's open and this window's close,
            // so nothing more happens here.
            yield break;
        }

        bool need_close = false;
        // is_click is true only when the key exists and holds true, so opens that come from other
        // sources never toggle the window.
        bool is_click = hash_param.ContainsKey("is_click") && (bool) hash_param["is_click"];
        if (is_click && m_is_opened)
        {
            // 当上一次直接点开 则直接关闭
            if (m_last_position_id == m_position_id || (m_mtb.m_server_type == 0))
            {
                // The window closes when the same position is clicked twice in a row while open.
                // It also closes when any tile with m_server_type 0 is clicked while the window is
                // open.
                need_close = true;
                // On this path the cell_control entry must be present and must be a CellControl,
                // or the cast throws.
                CellControl cc = (CellControl)hash_param["cell_control"];
                cc.SetUnSelect();
            }
        }
        // Recorded before the close branch so that the next click compares against this position.
        // The close branch then overwrites it with -1.
        m_last_position_id = m_position_id;
        if (need_close)
        {
            m_last_position_id = -1;
            // The close is broadcast to m_cur_plugin rather than called directly, so action_close
            // runs and resets the toggle state.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
            yield break;
        }

        MdUtil.CloseOtherMapWindow(m_cur_plugin);
        // The render receives the tile after any redirect but the position id as originally
        // supplied.
        AddParam(hash_param, "map_tile_base", m_mtb);
        AddParam(hash_param, "position_id", m_position_id);
        RenderView(hash_param);
        // Set only on the rendered path. The hand-off and toggle-close paths both end in a
        // broadcast close instead.
        m_is_opened = true;
        yield return null;
    }

    IEnumerator action_refresh(Hashtable hash_param)
    {
        // Re-reads the tile at the stored coordinate into a local, so it can be compared with
        // m_mtb before replacing it. After a redirect this coordinate is already the target's.
        MapTileBase mtb = MapModel.GetTile(m_coord);
        // The type check reads the stored m_mtb, not the tile just read. It can hand off to
        // MapMonster or MapNest and close this window.
        if (CheckTileType())
        {
            yield break;
        }
        // Same one-step redirect as in action_open. m_coord is updated so later refreshes read the
        // target directly.
        if (mtb.m_city_heart_type == 2)
        {
            m_coord = CityModel.IdToCoord(mtb.m_city_tile_id);
            mtb = MapModel.GetTile(m_coord);
        }
        mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref mtb);
        // The comparison runs after relation and belong type are filled in. The fresh snapshot is
        // then in the same state m_mtb was in when it was stored. An unchanged tile causes no
        // render.
        if(!MapModel.IsMapTileChange(mtb,m_mtb))
        {
            yield break;
        }
        m_mtb = mtb;
        if (!GuideModel.IsGuideing())
        {
            CheckWorldMapTile();
        }
        AddParam(hash_param, "map_tile_base", mtb);
        AddParam(hash_param, "position_id", m_position_id);
        RenderView(hash_param);
        yield return null;
    }
    
    bool CheckTileType()
    {
        string cur_action = null;
        // Maps m_server_type to another window's plugin: 3 and 9 go to MapMonster, 4 and 6 to
        // MapNest, and every other type stays here. For example, type 6 broadcasts MapNest open
        // with the position id, then closes this window and returns true.
        switch(m_mtb.m_server_type)
        {
            case 3:
            case 9:
                cur_action = "MapMonster";
                break;
            case 4:
            case 6:
                cur_action = "MapNest";
                break;
        }
        if(!string.IsNullOrEmpty(cur_action))
        {
            // The hand-off carries only the raw position id. The redirect and the tile resolved in
            // action_open are not passed along.
            Hashtable param = new Hashtable();
            param.Add("position_id", m_position_id);
            MsgManager.Broadcast(MsgHelper.Action(cur_action,"action_open"), param);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
        }
        return !string.IsNullOrEmpty(cur_action);        
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // Resets the toggle state, so the next click on any tile, including the last one, opens
        // instead of closing.
        m_is_opened = false;
        m_last_position_id = -1;
        ClearParam(hash_param);
        RenderView(hash_param);
        yield return null;
    }

    void TurnMarchSelect(MARCH_TYPE type)
    {
        // These flags feed IsMeetMarchBaseCondition, where each one removes or adds checks. ATTACK
        // has no flag of its own there, so it is validated like a default march with all flags
        // false.
        bool is_occupy = type == MARCH_TYPE.OCCUPY ? true : false;
        bool is_scout = type == MARCH_TYPE.SCOUT ? true : false;
        bool is_reinforce = type == MARCH_TYPE.REINFORCE ? true : false;
        bool is_transport = type == MARCH_TYPE.TRANSPORT ? true : false;
        bool is_camp = type == MARCH_TYPE.CAMP ? true : false;
        bool is_attack = type == MARCH_TYPE.ATTACK ? true : false;

        if(!IsMeetMarchBaseCondition(is_occupy,is_scout,is_reinforce,is_transport,is_camp))
        {
            return;
        }

        // Occupying a tile with m_server_type 2 needs the resource of the first reward entry to be
        // unlocked. m_wild_base.m_reward_list must therefore have at least one entry.
        if (type == MARCH_TYPE.OCCUPY && m_mtb.m_server_type == 2)
        {
            if(!ResourceModel.IsResourceUnlock((int)m_mtb.m_wild_base.m_reward_list[0].m_id))
            {
                SetErrorWindow(DocmData.GetErrorDesc(10162));
                return;
            }
        }

        // For server types 11 and 8, scouting and attacking both need alliance membership.
        // IsMeetMarchBaseCondition checks scouting again, but attack is checked only here.
        if (m_mtb.m_server_type == 11|| m_mtb.m_server_type == 8)
        {
            if(is_scout || is_attack)
            {
                if(!AllianceModel.HasJoin())
                {
                    SetErrorWindow(DocmData.GetErrorDesc(10166));
                    return;
                }
            }
        }

        Hashtable map = new Hashtable();
        map.Add("tile", m_mtb);
        // REINFORCE toward tile 2500600 is sent as type 16. Every other combination sends the
        // MARCH_TYPE value cast to int.
        if(m_mtb.m_tile_id == 2500600 && type == MARCH_TYPE.REINFORCE)
        {
            map.Add("type", 16);
        }
        else
        {
            map.Add("type", (int)type);
        }

        // Transport opens TransportSelect, and every other type opens MarchSelect. Both receive
        // the same tile and type map.
        if (type == MARCH_TYPE.TRANSPORT)
        {
            MsgManager.Broadcast(MsgHelper.Action("TransportSelect","action_open"), map);
        }
        else
        {
            // 其他行军
            MsgManager.Broadcast(MsgHelper.Action("MarchSelect","action_open"), map);
        }
    }

    /// <summary>
    /// TurnMarchSelect returns nothing, so this handler closes the popup 0.1 seconds later even
    /// when validation failed and an error window was shown. The other march buttons behave the
    /// same way.
    /// </summary>
    IEnumerator action_attack_btn(Hashtable param)
    {
        ClearParam(param);
        TurnMarchSelect(MARCH_TYPE.ATTACK);
        // The delay is in scaled game time, so it runs only as fast as Time.timeScale allows.
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_camp_btn(Hashtable param)
    {
        ClearParam(param);
        TurnMarchSelect(MARCH_TYPE.CAMP);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_control_time_btn(Hashtable param)
    {
        ClearParam(param);
        
        // Always asks for the fixed tile 2500600 on the map server currently viewed, not for the
        // tile in m_mtb.
        int tile_id = 2500600;
        MdNetParam mdnp = ManorModel.RequestManorInfo(tile_id, MapModel.GetMapSvrId());
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // ManorRank is opened with whatever GetManorTileNeedData returns after the request,
        // whatever the request's result.
        ManorTileNeedData map_tile_data = ManorModel.GetManorTileNeedData(tile_id);

        Hashtable map = new Hashtable();
        map.Add("map_tile_data", map_tile_data);
        MsgManager.Broadcast(MsgHelper.Action("ManorRank", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_scout_btn(Hashtable param)
    {
        ClearParam(param);
        // Scouting bypasses TurnMarchSelect and validates with only the scout flag set, then opens
        // MarchScout. When validation fails it returns without closing, unlike the march buttons.
        if(!IsMeetMarchBaseCondition(false,true,false,false,false))
        {
            yield break;
        }

        Hashtable map = new Hashtable();
        map.Add("tile", m_mtb);
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_reinforce_btn(Hashtable param)
    {
        ClearParam(param);
        TurnMarchSelect(MARCH_TYPE.REINFORCE);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_transport_btn(Hashtable param)
    {
        ClearParam(param);
        TurnMarchSelect(MARCH_TYPE.TRANSPORT);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_capture_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("map_tile_base", m_mtb);
        MsgManager.Broadcast(MsgHelper.Action("Prison", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        // This close broadcast carries the same map sent to Prison, rather than an empty table.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
    }

    /// <summary>
    /// Opens PlayerInfo for the tile owner with no status entry. action_player_icon differs by
    /// adding status 1 and by not closing this window.
    /// </summary>
    public IEnumerator action_profile_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("player_id",m_mtb.m_owner_id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo","action_open"),param);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"),new Hashtable());
    }

    IEnumerator action_book_mark_btn(Hashtable param)
    {
        ClearParam(param);
        // Only a tile with m_server_type 1 and m_belong_type 0 is excluded. For that tile the
        // button does nothing and the window stays open.
        if(m_mtb.m_server_type != 1 || m_mtb.m_belong_type != 0)
        {
            Hashtable map = new Hashtable();
            map.Add("map_tile_base", m_mtb);
            MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_open"), map);
            yield return new WaitForSeconds(0.1f);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
    }

    IEnumerator action_idol_btn(Hashtable param)
    {
        // 上贡偶像
        Hashtable hash_param = new Hashtable();
        // MapIdol receives the tile id under the key map_pos.
        hash_param.Add("map_pos", m_mtb.m_tile_id);
        MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_open"), hash_param);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }


    IEnumerator action_manor_btn(Hashtable param)
    {
        // The open is broadcast with null parameters rather than an empty table.
        MsgManager.Broadcast(MsgHelper.Action("ManorMain","action_open"), null);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
    }

    IEnumerator action_encamped_btn(Hashtable param)
    {        
        int tile_id = 2500600;
        // Asks for tile 2500600 without a server id, unlike action_control_time_btn, which passes
        // the current map server.
        MdNetParam mdnp = ManorModel.RequestManorInfo(tile_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        // On a nonzero error code this window closes with null parameters and ManorOccupy never
        // opens.
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);        
            yield break;
        }

        Hashtable map = new Hashtable();
        map.Add("tile_id", tile_id);
        MsgManager.Broadcast(MsgHelper.Action("ManorOccupy","action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());              
    }

    IEnumerator action_refresh_bookmark(Hashtable param)
    {
        // Re-renders with the cleared parameters only. m_mtb is not read again.
        ClearParam(param);
        RenderView(param);
        yield break;
    }

    IEnumerator action_view_city_btn(Hashtable param)
    {
        ClearParam(param);
        // Switches to the main scene and closes at once, without the 0.1 second delay the other
        // buttons use.
        MdUtil.SwitchToMainScene();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;        
    }

    IEnumerator action_reinforcements_btn(Hashtable param)
    {
        ClearParam(param);
        Hashtable map = new Hashtable();
        map.Add("page_status", CONSULATE_PAGE.CONSULATE_PAGE);
        MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
    }

    IEnumerator action_occupy_btn(Hashtable param)
    {
        ClearParam(param);
        TurnMarchSelect(MARCH_TYPE.OCCUPY);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_recall_btn(Hashtable param)
    {
        ClearParam(param);
        // 向本联盟和其他联盟的城市增援
        List<ActionDetail> action_list = ActionModel.GetFullActionDetailListByCategory(3);
        // Scans every category-3 action detail for one that targets this tile and has status 4.
        // The loop does not break, so the last match wins. With no match, action_id stays -1,
        // nothing is sent and the window stays open.
        long action_id = -1;
        for(int i = 0;i < action_list.Count;++i)
        {
            if(action_list[i].m_target_city_id == m_mtb.m_tile_id && action_list[i].m_action_status == 4)
            {
                action_id = action_list[i].m_action_id;
            }
        }

        if(action_id != -1)
        {
            MdNetParam net_param = ActionModel.RequestReCall(action_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
            int err_code = NetProtocol.GetErrCode(net_param, true);
            // The window closes only on a zero error code. Otherwise it stays open after the
            // request.
            if(err_code == 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
            }
        }
    }

    // 召回部队
    IEnumerator action_camp_recall_btn(Hashtable param)
    {
        // Shows a two-button confirmation. Only the left button gets a callback,
        // action_confirm_camp_recall, which performs the recall.
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 0);
        err_param.Add("content", DocmData.GetLabel(36018));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(46034));
        err_param.Add("right_btn_lb",  DocmData.GetLabel(46035));
        err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_confirm_camp_recall"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        yield break;
    }

    // 确认撤回部队
    IEnumerator action_confirm_camp_recall(Hashtable param)
    {
        // Takes the first entry of list (17, 0) that targets this tile. Unlike action_recall_btn,
        // it stops at that match and does not check the action status.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList(17, 0);
        long action_id = -1;
        for(int i = 0;i < action_list.Count;++i)
        {
            // 自己行军 接收方是自己
            if(action_list[i].m_target_city_id == m_mtb.m_tile_id)
            {
                action_id = action_list[i].m_action_id;
                break;
            }
        }

        if(action_id != -1)
        {
            // 召回部队
            MdNetParam net_param = ActionModel.RequestReCall(action_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
            int err_code = NetProtocol.GetErrCode(net_param, true);
            if(err_code == 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
            }
        }
    }

    IEnumerator action_camp_troops_btn(Hashtable param)
    {
        ClearParam(param);
        // Uses the same first-match search as action_confirm_camp_recall. With no match, nothing
        // opens and the window stays open.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList(17, 0);
        long action_id = -1;
        for(int i = 0;i < action_list.Count;++i)
        {
            // 自己行军 接收方是自己
            if(action_list[i].m_target_city_id == m_mtb.m_tile_id)
            {
                action_id = action_list[i].m_action_id;
                break;
            }
        }

        if(action_id != -1)
        {
            // 打开大地图已驻兵部队界面
            Hashtable hash_param = new Hashtable();
            hash_param.Add("page_status",MARCH_PAGE.MARCH_DETAIL_PAGE);
            hash_param.Add("action_id",action_id);
            hash_param.Add("switch_back_page",MARCH_PAGE.NONE_PAGE);
            hash_param.Add("open_from_troop_pop",true);
            MsgManager.Broadcast(MsgHelper.Action("March", "action_open"), hash_param);
            yield return new WaitForSeconds(0.1f);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
    }

    IEnumerator action_move_btn(Hashtable param)
    {
        ClearParam(param);
        Hashtable map = new Hashtable();
        // Picks the relocation item from the viewed map server; the first matching rule wins. The
        // own server uses item 1, which must be in the shop. A server listed by GetKvkKindomIdList
        // uses 1553 with no further check. Otherwise 333 is used if owned, then 1552 if the server
        // equals m_csid and it is owned. The last fallback is 296.
        int item_id = 1;
        int svr_id = MapModel.GetMapSvrId();
        if(svr_id == PlayerModel.GetSelfPlayerDetail().m_svr_id)
        {
            item_id = 1;
            if(!ItemModel.IsItemInShop(item_id))
            {
                SetErrorWindow(DocmData.GetErrorDesc(20014));
                yield break;
            }
        }
        else if(ThemeEventModel.GetKvkKindomIdList().Contains(svr_id))
        {
            item_id = 1553;
        }
        else if(ItemModel.GetItemOwn(333) > 0)
        {
            // 间谍的钉书机
            item_id = 333;
        }
        else if(svr_id == PlayerModel.GetSelfPlayerDetail().m_csid && ItemModel.GetItemOwn(1552) > 0)
        {
            // 全局跨服迁城
            item_id = 1552;
        }
        else // 跨服迁城 优先使用
        {
            // Item 296 also needs the target server's m_can_move and a stock above zero. For
            // example, on a foreign movable server with two of 296 and no 333 or 1552, item 296 is
            // used.
            item_id = 296;
            if(!ServerModel.GetTileBySvrId(svr_id).m_can_move)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10255));
                yield break;
            }
            if(ItemModel.GetItemOwn(item_id) <= 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10164));
                yield break;
            }
        }

        // Itemlocationshift gets the current coordinate as its default, the chosen item and
        // server, and this window's close as its callback. This window also closes itself 0.1
        // seconds later.
        map.Add("default_coord", m_coord);
        map.Add("item_id", item_id);
        map.Add("svr_id", svr_id);
        map.Add("callback", MsgHelper.Action(m_cur_plugin, "action_close"));
        MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
    }

    IEnumerator action_city_help_btn(Hashtable map)
    {
        ClearParam(map);
        Hashtable param = new Hashtable();
        param.Add("player_id", m_mtb.m_owner_id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
    }

    public IEnumerator action_player_icon(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("status", 1);
        param.Add("player_id", m_mtb.m_owner_id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo","action_open"),param);
        yield break;
    }

    IEnumerator action_information_btn(Hashtable map)
    {
        ClearParam(map);
        Hashtable hash_table = new Hashtable();
        // Picks the help topic from the server type and, for type 0, also from the tile type. For
        // example, type 0 with tile type 11 gives 54, and type 8 gives 59. Any combination not
        // listed falls back to 52.
        if(m_mtb.m_server_type == 0)
        {
            if(m_mtb.m_tile_type == 10 )
            {
                hash_table.Add("src_type", 53);
            }
            else if(m_mtb.m_tile_type == 11)
            {
                hash_table.Add("src_type", 54);
            }
            else if (m_mtb.m_tile_type == 4)
            {
                hash_table.Add("src_type", 55);
            }
            else
            {
                hash_table.Add("src_type", 52);
            }
        }
        else if(m_mtb.m_server_type == 2)
        {
            hash_table.Add("src_type", 19);
        }
        else if (m_mtb.m_server_type == 11)
        {
            hash_table.Add("src_type", 58);
        }
        else if (m_mtb.m_server_type == 8)
        {
            hash_table.Add("src_type", 59);
        }
        else
        {
            hash_table.Add("src_type", 52);
        }
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    IEnumerator action_close_btn(Hashtable param)
    {
        ClearParam(param);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_rally_war_btn(Hashtable hash_param)
    {
        // Checks run in order and stop at the first failure: an existing sponsored rally, then the
        // default march conditions with all flags false. After those come alliance membership, a
        // building of function 4, and the minimum level for tile type 7.
        if (RallyWarModel.HasSponsoredRallywar())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10234));
            yield break;
        }

        if (!IsMeetMarchBaseCondition())
            yield break;
        if (!AllianceModel.HasJoin())
        {
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 0);
            err_param.Add("content", DocmData.GetErrorDesc(10156));
            err_param.Add("button_num", 2);
            err_param.Add("left_btn_lb", DocmData.GetLabel(27019));
            err_param.Add("right_btn_lb", DocmData.GetLabel(17));
            
            // Without an alliance, the left button of this dialog leads to
            // action_ok_join_alliance. The tile window itself stays open.
            err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_ok_join_alliance"));
            err_param.Add("right_btn_sp", "btn_yellow_90");

            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
            yield break;
        }

        if (BuildingModel.GetMaxLevelByFunction(4) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10196));
            yield break;
        }

        // For tile type 7, basic factor 63 is the lowest allowed tile level. For example, a factor
        // of 10 blocks a level 9 tile and allows a level 10 tile.
        if (m_mtb.m_tile_type == 7 && GameData.GetBasicFactor(63) > m_mtb.m_tile_level)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10165));
            yield break;
        }

        Hashtable map = new Hashtable();
        map.Add("tile", m_mtb);
        // RallyTime always receives the fixed type 7, whatever the tile.
        map.Add("type", 7);
        MsgManager.Broadcast(MsgHelper.Action("RallyTime", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    //  加入联盟确定按钮
    public IEnumerator action_ok_join_alliance(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), null);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
    }

    public IEnumerator action_grant_title_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("map_tile_base", m_mtb);
        MsgManager.Broadcast(MsgHelper.Action("Honor", "action_open"), map);
        yield return new WaitForSeconds(0.1f);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());   
    }

    // 世界新手指引的tip
    void CheckWorldMapTile()
    {
        // 检测任务是否完成
        List<Condition> cur_cons = new List<Condition>();
        // Collects the conditions of type-30 tasks into cur_cons. Each condition with id 30 whose
        // target equals this tile's m_tile_type sends finish request 129.
        bool has_task = TaskModel.HasTaskByTye(30,ref cur_cons);
        if(has_task)
        {
            for(int i = 0,count = cur_cons.Count;i<count;++i)
            {
                Condition cur_con = cur_cons[i];
                // 世界新手指引 -- 任务
                if(cur_con.m_id == 30 && cur_con.m_target_id == m_mtb.m_tile_type)
                {
                    // 完成类型是点击领地
                    MdNetParam mnp = QuestGuideModel.RequestQuestFinish(129, cur_con.m_target_id);
                    // The request coroutine is started and not awaited, and a null request is
                    // skipped. Opening the window therefore never waits on this network call.
                    if (mnp != null)
                        StartCoroutine(NetProtocol.SyncRequest(mnp));
                }
            }
        }
    }

    /// <summary>
    /// The three overloads build the Error window's parameters: a one-button message, a message
    /// with an ok_callback, and a two-button form with both callbacks and labels.
    /// </summary>
    void SetErrorWindow(string content,int status = 0)
    {
        Hashtable param1 = new Hashtable();
        param1.Add("status", status);
        param1.Add("content", content);
        param1.Add("button_num", 1);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param1);
    }

    void SetErrorWindow(string content,string ok_callback,string cancel_callback = "",int status = 0)
    {
        Hashtable param1 = new Hashtable();
        param1.Add("status", status);
        param1.Add("content",content);
        param1.Add("ok_callback",ok_callback);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param1);
    }

    void SetErrorWindow(string content, string left_callback,string right_callback,string left_btn_lb,string right_btn_lb,int status = 0,int buttom_num = 2)
    {
        Hashtable param1 = new Hashtable();
        param1.Add("status", status);
        param1.Add("content", content);
        param1.Add("left_callback", left_callback);
        param1.Add("right_callback", right_callback);
        param1.Add("left_btn_lb", left_btn_lb);
        param1.Add("right_btn_lb", right_btn_lb);
        param1.Add("button_num", buttom_num);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param1);
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows its error and returns false, so at
    /// most one error window appears per call. Each flag switches checks off or on. With all flags
    /// false, as for attack and rally, the protection, peace-time, barracks, knight, march-limit
    /// and distance checks all apply.
    /// </summary>
    bool IsMeetMarchBaseCondition(bool is_occupy = false,bool is_scout = false,bool is_reinforce = false,bool is_transport = false,bool is_camp = false)
    {
        // 免战不能采集(侦查之外 占领和驻扎不校验免战)
        if (!is_occupy && !is_transport && !is_camp && UserData.IsNewHandProtecting())
        {
            SetErrorWindow(DocmData.GetErrorDesc(20016));
            return false;
        }

        // Peace time on the target tile blocks every march except occupy, reinforce and transport.
        if (!is_occupy && !is_reinforce && !is_transport && MapModel.IsPeaceTime(m_mtb))
        {
            SetErrorWindow(DocmData.GetErrorDesc(20007));
            return false;
        }

        // Scouting needs research 62 at a level above zero.
        if(is_scout &&  ResearchModel.GetLevel(62) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10015));
            return false;
        }

        // 军营等级小于1不能出征
        if (!is_transport && BuildingModel.GetMaxLevelByFunction(6) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(20177));
            return false;
        }

        // 骑士出征没有空闲
        if (!is_reinforce && !is_transport && !is_scout && !KnightModel.HasUnMarchKnight())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10218));
            return false;
        }

        // 不能增援联盟玩家
        if (is_reinforce && BuildingModel.GetMaxLevelByFunction(4) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10192));
            return false;
        }

        // 王座
        if(is_reinforce)
        {
            // For tile 2500600, reinforcement is blocked by a zero queue limit or a zero reinforce
            // limit. It is also blocked when the tile's server differs from the user's server.
            if(m_mtb.m_tile_id == 2500600)
            {
                int queue_limit = ManorModel.GetThroneReinforceQueueLimit();
                long reinforce_limit = ManorModel.GetThroneReinforceLimit();
                if(queue_limit == 0 || reinforce_limit == 0L)
                {
                    SetErrorWindow(DocmData.GetErrorDesc(10240));
                    return false;
                }
                if(m_mtb.m_server_id != UserData.GetServerId())
                {
                    SetErrorWindow(DocmData.GetErrorDesc(10257));
                    return false;
                }
            }
            else
            {
                 // 查找自己是否正在增援领地的部队，如果有则正在返回则提示召回，如果正在前往则等部队到达再增援，
                List<ActionDetail> cur_list = ActionModel.GetActionDetailList(9, 0);
                // Any type-9 action of this user aimed at the tile's owner blocks a new
                // reinforcement unless its status is 2.
                for (int i = 0; i < cur_list.Count; ++i)
                {
                    if (cur_list[i].m_target_user_id == m_mtb.m_owner_id)
                    {
                        // 正在召回的不影响正常增援
                        if (cur_list[i].m_action_status != 2)
                        {
                            SetErrorWindow(DocmData.GetErrorDesc(10241));
                            return false;
                        }
                    }
                }
            }
        }

        // 运输
        if(is_transport && BuildingModel.GetMaxLevelByFunction(10) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10193));
            return false;
        }

        // 不能出征的情况下 出征队伍数量不能满
        if (!is_transport && MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10194));
            return false;
        }

        // 运输 最大出征队伍数
        if (is_transport && MarchSelectModel.HasReachTransportSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10217));
            return false;
        }

        // 行军距离是否可达
        int radius = GameData.GetBasicFactor(81);
        // The base radius is scaled by buff 188 in units of 1/10000, then rounded. For example, a
        // radius of 100 with a buff of 2500 gives 100 × 1.25 = 125.
        radius = Mathf.RoundToInt(radius * (1 + BuffModel.GetTotalBuff(188,true)/10000f));
        // The distance from the user's city to the tile is rounded up. With a radius of 125, a
        // distance of 124.2 becomes 125 and passes, while 125.1 becomes 126 and fails.
        int distance = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), m_mtb.m_tile_coord));
        if (radius < distance)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10185));
            return false;
        }

        // 秘境 /要塞
        if (m_mtb.m_server_type == 11 || m_mtb.m_server_type == 8)
        {
            // 侦查 需要加入联盟
            if (is_scout)
            {
                // This covers scouting from action_scout_btn, which bypasses the matching check in
                // TurnMarchSelect.
                if (!AllianceModel.HasJoin())
                {
                    SetErrorWindow(DocmData.GetErrorDesc(10166));
                    return false;
                }
            }
        }
        return true;
    }

    public IEnumerator action_improve_march_num(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), hash);
        yield break;
    }

    // 更新指定坐标刷新大地图领地
    public IEnumerator action_refresh_map(Hashtable hash_param)
    {
        // The value -1 is used when the message carries no user_id.
        int user_id = -1;
        if(hash_param.ContainsKey("user_id"))
        {
            user_id = (int)hash_param["user_id"];
        }
        // 当前窗口是自己改变了称号的玩家领地信息
        if(WindowManager.GetAtive("WorldmapTile") && m_mtb.m_server_type == 1 && m_mtb.m_owner_id == user_id)
        {
            MapModel.Fresh(m_mtb.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());// 更新地图数据
        }
        yield break;
    }

    IEnumerator action_title_btn(Hashtable hash_param)
    {
        // Adds its entries to the incoming hash_param and forwards that same table to
        // ManorAwardTitle.
        hash_param.Add("uid", m_mtb.m_owner_id);
        hash_param.Add("page_state", 0);
        MsgManager.Broadcast(MsgHelper.Action("ManorAwardTitle", "action_open"), hash_param);
        yield break;
    }
}
