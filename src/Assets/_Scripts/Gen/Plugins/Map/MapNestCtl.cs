/*
 * Drives the nest detail window on the world map: it resolves a position id to a map tile, checks
 * that the tile is a nest (server type 6 or 4), enriches it and hands it to the view through
 * RenderView. Open and refresh share the same resolve-and-validate path, and m_mtb, m_coord and
 * m_position_id hold the result that every button handler later reads. Button handlers mostly
 * broadcast action messages that open other windows, often closing this one. March-related buttons
 * first pass IsMeetMarchBaseCondition, which stops at the first failing rule and shows an error
 * window.
 */
using System.Collections;
using System.Collections.Generic;

public class MapNestCtl : WindowBaseCtl
{

    /// <summary>
    /// Coordinate of the tile actually shown, which can differ from the clicked position after the
    /// city-heart redirect.
    /// </summary>
    private Coord m_coord;
    /// <summary>
    /// Tile shown by the window; set by action_open or action_refresh and read by every button
    /// handler, so buttons assume one of those ran first.
    /// </summary>
    private MapTileBase m_mtb;
    /// <summary>
    /// Position id as received, not the redirected one; action_refresh reuses it when its message
    /// has no "position_id".
    /// </summary>
    private int m_position_id;
    
    public MapNestCtl() 
    {
    }

    /// <summary>
    /// Runs the base init before registering listeners: a camera drag closes the window, a map tip
    /// update re-runs action_refresh, and a bookmark rename re-renders only the bookmark state.
    /// </summary>
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        MsgManager.AddListener("system:action_camera_drag", MsgHelper.Action("MapNest", "action_close"));
        MsgManager.AddListener("data:action_svr_map_tip_update", MsgHelper.Action("MapNest", "action_refresh"));
        MsgManager.AddListener(MsgHelper.Action("user", "bookmark_rename"), MsgHelper.Action("MapNest", "action_refresh_bookmark"));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        //pop the param window
        m_position_id = (int)hash_param["position_id"];
        m_coord = CityModel.IdToCoord(m_position_id);
        m_mtb = MapModel.GetTile(m_coord);

        //validate the map_tile's type
        if (m_mtb.m_server_type == 1 && m_mtb.m_city_heart_type == 2)
        {
            m_coord = CityModel.IdToCoord((int)m_mtb.m_city_tile_id);
            m_mtb = MapModel.GetTile(m_coord);
        }
        // Anything that is not server type 6 or 4 logs an error, broadcasts this plugin's close
        // and stops before RenderView, so the view never receives a non-nest tile.
        if (m_mtb.m_server_type != 6 && m_mtb.m_server_type != 4)
        {
            UnityEngine.Debug.LogError("the map_tile_type is not the nest, type=" + m_mtb.m_tile_type);

            Hashtable t = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), t);
            yield break;
        }

        // Other map windows are closed only after validation passes, so a rejected tile leaves
        // them open.
        MdUtil.CloseOtherMapWindow(m_cur_plugin);

        //update the m_mt's data
        m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);

        // The view's SetNestPage reads exactly these two keys, "position_id" and "map_tile_base",
        // from the same hashtable.
        AddParam(hash_param, "position_id", m_position_id);
        AddParam(hash_param, "map_tile_base", m_mtb);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    /// <summary>
    /// Repeats action_open's resolve, redirect and validation steps but does not close other map
    /// windows; an invalid tile closes this window instead of rendering.
    /// </summary>
    public IEnumerator action_refresh(Hashtable hash_param)
    {
        if (hash_param.ContainsKey("position_id"))
        {
            m_position_id = (int)hash_param["position_id"];
        }
        m_coord = CityModel.IdToCoord(m_position_id);
        m_mtb = MapModel.GetTile(m_coord);
        
        if (m_mtb.m_server_type == 1 && m_mtb.m_city_heart_type == 2)
        {
            m_coord = CityModel.IdToCoord((int)m_mtb.m_city_tile_id);
            m_mtb = MapModel.GetTile(m_coord);
        }

        if (m_mtb.m_server_type != 6 && m_mtb.m_server_type != 4)
        {
            UnityEngine.Debug.LogError("the map_tile_type is not the nest, type=" + m_mtb.m_tile_type);
            Hashtable map_hash_close = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map_hash_close);
            yield break;
        }

        //update the m_mt's data
        m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);

        AddParam(hash_param, "position_id", m_position_id);
        AddParam(hash_param, "map_tile_base", m_mtb);

        RenderView(hash_param);
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        Hashtable t = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), t);
        yield break;
    }

    /// <summary>
    /// The rename window gets the current tile; after a rename the listener set in action_init
    /// calls action_refresh_bookmark.
    /// </summary>
    public IEnumerator action_book_mark_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("map_tile_base", m_mtb);
        MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_open"), map);

        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_refresh_bookmark(Hashtable param)
    {
        // The parameters are cleared before rendering, so the view receives no tile data and only
        // updates its bookmark state.
        ClearParam(param);
        RenderView(param);
        yield break;
    }

    /// <summary>
    /// Source type 30 plus the tile type, widened to long, select the help entry; action_nest_icon
    /// sends the same message.
    /// </summary>
    public IEnumerator action_nest_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", 30);
        hash_table.Add("id", (long)m_mtb.m_tile_type);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_nest_icon(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", 30);
        hash_table.Add("id", (long)m_mtb.m_tile_type);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_rewards_detail_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_occupy_btn(Hashtable hash_param)
    {
        yield return StartCoroutine(TurnMarchSelect(MARCH_TYPE.OCCUPY));
    }

    public IEnumerator action_equip_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("map_tile_base", m_mtb);
        param.Add("position_id", m_position_id);
        MsgManager.Broadcast(MsgHelper.Action("NestHelp", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Looks for an action of category 3 with status 4 whose target is this tile; if several match,
    /// the last one in the list wins.
    /// </summary>
    public IEnumerator action_recall_btn(Hashtable hash_param)
    {
        List<ActionDetail> action_list = ActionModel.GetFullActionDetailListByCategory(3);
        long action_id = -1;
        for (int i = 0; i < action_list.Count; i++)
        {
            ActionDetail ad = action_list[i];
            if (action_list[i].m_target_city_id == m_mtb.m_tile_id && ad.m_action_status == 4)
            {
                action_id = action_list[i].m_action_id;
            }
        }

        // An id of -1 means no match, so no recall request is sent and the window stays open.
        if (action_id != -1)
        {
            MdNetParam net_param = ActionModel.RequestReCall(action_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
            // The window closes only when the synchronous request returns error code 0; on any
            // other code it stays open.
            if (NetProtocol.GetErrCode(net_param, true) == 0)
            {
                Hashtable map = new Hashtable();
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
            }
        }
        yield break;
    }

    public IEnumerator action_profile_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("aid", m_mtb.m_alliance_id);
        MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Scout runs only the base checks with is_scout set and opens the scout window directly,
    /// without TurnMarchSelect's closing delay.
    /// </summary>
    public IEnumerator action_scout_btn(Hashtable hash_param)
    {
        if (!IsMeetMarchBaseCondition(is_scout: true))
        {
            yield break;
        }
        
        Hashtable map = new Hashtable();
        map.Add("tile", m_mtb);
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_open"), map);
        yield break;
    }

    public IEnumerator action_attack_btn(Hashtable hash_param)
    {
        yield return StartCoroutine(TurnMarchSelect(MARCH_TYPE.ATTACK));
    }

    /// <summary>
    /// Derives the check flags from the march type, validates, then opens the transport or march
    /// selection window and closes this one afterwards.
    /// </summary>
    private IEnumerator TurnMarchSelect(MARCH_TYPE type)
    {
        bool is_occupy = (type == MARCH_TYPE.OCCUPY);
        bool is_scout = (type == MARCH_TYPE.SCOUT);
        bool is_reinforce = (type == MARCH_TYPE.REINFORCE);
        bool is_transport = (type == MARCH_TYPE.TRANSPORT);
        if (!IsMeetMarchBaseCondition(is_occupy, is_scout, is_reinforce, is_transport))
        {
            yield break;
        }

        if (type == MARCH_TYPE.OCCUPY)
        {
            // The first reward's id is treated as a resource id, so this requires a non-empty
            // reward list on the tile's wild base.
            if (!ResourceModel.IsResourceUnlock((int)m_mtb.m_wild_base.m_reward_list[0].m_id))
            {
                SetErrorWindow(DocmData.GetErrorDesc(10162));
                yield break;
            }
        }

        Hashtable map = new Hashtable();
        map.Add("tile", m_mtb);
        map.Add("type", (int)type);
        if (type == MARCH_TYPE.TRANSPORT)
        {
            MsgManager.Broadcast(MsgHelper.Action("TransportSelect", "action_open"), map);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), map);
        }

        // Two end-of-frame waits let the selection window open before this window's close is
        // broadcast.
        yield return new UnityEngine.WaitForEndOfFrame();
        yield return new UnityEngine.WaitForEndOfFrame();

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
    }

    /// <summary>
    /// One-button error dialog; status defaults to 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable tab = new Hashtable();
        tab.Add("status", status);
        tab.Add("content", content);
        tab.Add("button_num", 1);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), tab);
    }

    /// <summary>
    /// Two-button error dialog whose callbacks and labels are passed through as strings; the button
    /// count defaults to 2.
    /// </summary>
    private void SetErrorWindow(string content, string left_callback, string right_callback, string left_btn_lb, string right_btn_lb, int status = 0, int buttom_num = 2)
    {
        Hashtable tab = new Hashtable();
        tab.Add("status", status);
        tab.Add("content", content);
        tab.Add("left_callback", left_callback);
        tab.Add("right_callback", right_callback);
        tab.Add("left_btn_lb", left_btn_lb);
        tab.Add("right_btn_lb", right_btn_lb);
        tab.Add("button_num", buttom_num);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), tab);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure shows its error and returns false. Attack
    /// (all flags false) meets every rule except the scout, reinforce and transport ones; occupy
    /// skips newbie protection and peace time; transport skips the building 6, knight, march-size
    /// and range checks.
    /// </summary>
    bool IsMeetMarchBaseCondition(bool is_occupy = false, bool is_scout = false, bool is_reinforce = false, bool is_transport = false)
    {
        if (!is_occupy && !is_transport && UserData.IsNewHandProtecting())
        {
            SetErrorWindow(DocmData.GetErrorDesc(20016));
            return false;
        }

        if (!is_occupy && !is_reinforce && !is_transport && MapModel.IsPeaceTime(m_mtb))
        {
            SetErrorWindow(DocmData.GetErrorDesc(20007));
            return false;
        }

        if (is_scout)
        {
            if (ResearchModel.GetLevel(62) <= 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10015));
                return false;
            }
        }

        if (!is_transport)
        {
            if (BuildingModel.GetMaxLevelByFunction(6) <= 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(20177));
                return false;
            }
        }

        if (!is_reinforce && !is_transport && !is_scout)
        {
            if (!KnightModel.HasUnMarchKnight())
            {
                SetErrorWindow(DocmData.GetErrorDesc(10218));
                return false;
            }
        }

        if (is_reinforce)
        {
            if (BuildingModel.GetMaxLevelByFunction(4) <= 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10192));
                return false;
            }
        }

        if (is_transport)
        {
            if (BuildingModel.GetMaxLevelByFunction(10) <= 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10193));
                return false;
            }
        }


        if (!is_transport && MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10194));
            return false;
        }
        if (is_transport && MarchSelectModel.HasReachTransportSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10217));
            return false;
        }

        // Example: a base factor of 100 and a buff total of 2500 give RoundToInt(100 × 1.25) =
        // 125; a distance of 124.3 rounds up to 125 and passes, because only all_range < range
        // fails.
        int action_range = GameData.GetBasicFactor(81);
        int all_range = UnityEngine.Mathf.RoundToInt(action_range * (1 + BuffModel.GetTotalBuff(188, true) / 10000.0f));
        int range = (int)UnityEngine.Mathf.Ceil(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), m_mtb.m_tile_coord));
        if (!is_transport && all_range < range)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10185));
            return false;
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

    /// <summary>
    /// The close is broadcast with a null parameter table before the alliance window opens.
    /// </summary>
    public IEnumerator action_join_alliance_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
        yield break;
    }
}
