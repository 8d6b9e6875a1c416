/*
 * Shows details for the map tile the player clicked, which must be a monster or heart tile, and
 * handles the buttons on that view. Opening and refreshing follow the same path: the position id
 * becomes a coordinate, the coordinate becomes a tile, and the tile is stored in m_mtb. Ownership
 * and hero energy data are filled in, and then the tile is rendered. Button handlers read the
 * shared m_mtb and m_position_id. For this reason action_open or action_refresh must run before
 * any button handler. Other windows are opened only by broadcasting "Plugin:action" messages.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapMonsterCtl : WindowBaseCtl
{
    /// <summary>
    /// Coordinate of the tile being shown. This can be the city center rather than the tile that
    /// was clicked.
    /// </summary>
    private Coord m_coord;
    private MapTileBase m_mtb;
    /// <summary>
    /// Id of the position that was clicked. It is not replaced by the redirected city tile id, so
    /// every refresh repeats the same redirect from the original click.
    /// </summary>
    private int m_position_id;

    public MapMonsterCtl()
    {
    }

    /// <summary>
    /// Registers the listeners. A camera drag closes the window. A server tip update re-reads the
    /// tile. A bookmark rename triggers a re-render.
    /// </summary>
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        MsgManager.AddListener("system:action_camera_drag", MsgHelper.Action("MapMonster", "action_close"), false);
        MsgManager.AddListener("data:action_svr_map_tip_update", MsgHelper.Action("MapMonster", "action_refresh"), false);
        MsgManager.AddListener(MsgHelper.Action("user", "bookmark_rename"), MsgHelper.Action("MapMonster", "action_refresh_bookmark"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // This throws if the caller leaves out "position_id" or passes a value that is not an int.
        m_position_id = (int)hash_param["position_id"];
        m_coord = CityModel.IdToCoord(m_position_id);
        m_mtb = MapModel.GetTile(m_coord);


        // A city decoration tile points to its center through m_city_tile_id. The view then shows
        // that center tile, so every part of the city shows the same data.
        if (m_mtb.m_server_type == 1 && m_mtb.m_city_heart_type == 2)//if the click monster is the city decorater ,then use the city center decorater
        {
            m_coord = CityModel.IdToCoord(m_mtb.m_city_tile_id);
            m_mtb = MapModel.GetTile(m_coord);
        }

        //only the monster type and heart type can open this window
        if (m_mtb.m_server_type != 3 && m_mtb.m_server_type != 9)
        {
            Debug.LogError("the map_tile_base type is not the throne, type=" + m_mtb.m_tile_type.ToString());
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // Other map windows are closed only after the type check passes. An invalid click closes
        // this window alone.
        MdUtil.CloseOtherMapWindow(m_cur_plugin);

        // The relation must be set before UpdateTileBelongType, which may read it. Both updates
        // take the tile by ref so they can write back into m_mtb.
        m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);
        MapModel.UpdateTileHeroEnergyCost(ref m_mtb);
        // The resolved tile and the id go back into the params, which the view then renders.
        AddParam(hash_param, "map_tile_base", m_mtb);
        AddParam(hash_param, "position_id", m_position_id);
        RenderView(hash_param);


    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // The base close runs first. The reward dialog is closed next, so it does not stay open
        // over an empty map.
        yield return StartCoroutine(base.action_close(hash_param));

        MsgManager.Broadcast(MsgHelper.Action("RewardDialog", "action_close"), new Hashtable());
        RenderView(hash_param);
    }






    /// <summary>
    /// Rebuilds the tile from fresh model data, repeating the steps of action_open. It does not
    /// close other map windows.
    /// </summary>
    public IEnumerator action_refresh(Hashtable hash_param)
    {
        // If the message has no "position_id", the last stored id is used. The same tile is then
        // re-read with newer model data.
        if (hash_param.ContainsKey("position_id"))
        {

            m_position_id = (int)hash_param["position_id"];
        }

        m_coord = CityModel.IdToCoord(m_position_id);
        m_mtb = MapModel.GetTile(m_coord);

        if (m_mtb.m_server_type == 1 && m_mtb.m_city_heart_type == 2)//if the click monster is the city decorater ,then use the city center decorater
        {
            m_coord = CityModel.IdToCoord(m_mtb.m_city_tile_id);
            m_mtb = MapModel.GetTile(m_coord);
        }

        //only the monster type and heart type can open this window
        if (m_mtb.m_server_type != 3 && m_mtb.m_server_type != 9)
        {
            Debug.LogError("the map_tile_base type is not the throne, type=" + m_mtb.m_tile_type.ToString());
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);
        MapModel.UpdateTileHeroEnergyCost(ref m_mtb);
        AddParam(hash_param, "map_tile_base", m_mtb);
        AddParam(hash_param, "position_id", m_position_id);
        RenderView(hash_param);
    }



    /// <summary>
    /// Closes through a broadcast, the same route the listener and invalid-tile paths use, instead
    /// of calling action_close directly.
    /// </summary>
    public IEnumerator action_close_btn(Hashtable hash_param)
    {

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_book_mark_btn(Hashtable hash_param)
    {



        // Only the resolved tile is sent. The bookmark window sees the city center when a
        // decoration was clicked.
        Hashtable map = new Hashtable();
        map.Add("map_tile_base", m_mtb);

        MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_open"), map);

        RenderView(hash_param);

        yield break;

    }

    IEnumerator action_refresh_bookmark(Hashtable param)
    {
        // The params are cleared before rendering, so a rename message forces a plain re-render
        // without carrying tile data.
        ClearParam(param);
        RenderView(param);
        yield break;

    }

    public IEnumerator action_attack_monstor_help_btn(Hashtable hash_param)
    {
        // This handler and action_monster_icon open the same help window with the original clicked
        // id.
        Hashtable map = new Hashtable();
        map.Add("position_id", m_position_id);

        MsgManager.Broadcast(MsgHelper.Action("MonsterHelp", "action_open"), map);
        yield break;
    }

    public IEnumerator action_monster_icon(Hashtable hash_param)
    {

        Hashtable map = new Hashtable();
        map.Add("position_id", m_position_id);

        MsgManager.Broadcast(MsgHelper.Action("MonsterHelp", "action_open"), map);
        yield break;
    }

    public IEnumerator action_rewards_detail_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }



    public IEnumerator action_hero_energy_add_btn(Hashtable hash_param)
    {

        Hashtable map = new Hashtable();
        map.Add("position_id", m_position_id);

        MsgManager.Broadcast(MsgHelper.Action("HeroAddEnergy", "action_open"), map);
        yield break;
    }


    public IEnumerator action_join_alliance_btn(Hashtable hash_param)
    {
        // The close message is sent with null params. The Alliance window opens with an empty
        // table.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Runs its checks in order and stops at the first failure with an error window: required
    /// building level, then free march slots, then distance. Only after all three pass does it send
    /// the march request.
    /// </summary>
    public IEnumerator action_hero_attack_btn(Hashtable hash_param)
    {
        //验证是否有出征书
        int stone_building_level = BuildingModel.GetMaxLevelByFunction(6);
        if (stone_building_level <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(20177));
            yield break;
        }
        //验证行军队列数
        if (MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10194));
            yield break;
        }
        int max_march_distance = GameData.GetBasicFactor(81);
        // The buff is stored in ten-thousandths. For example, a factor of 100 with a buff of 2500
        // gives 100 × 1.25 = 125.
        max_march_distance = Mathf.RoundToInt(max_march_distance * (1 + BuffModel.GetTotalBuff(188, true) / 10000.0f));

        // The distance is rounded up before the comparison. A distance of 124.2 becomes 125, which
        // is still allowed against a maximum of 125, while 125.1 becomes 126 and is rejected.
        int distace = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), m_mtb.m_tile_coord));
        if (max_march_distance < distace)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10185));
            yield break;
        }

        MarchSelectParam attack_param = new MarchSelectParam();
        attack_param.m_has_dragon = true;
        attack_param.m_target_coord = m_mtb.m_tile_coord;
        attack_param.m_march_type = 5;
        // The arrival time is truncated to whole units by the int cast.
        attack_param.m_cost_time = (int)MapModel.GetTileArriveTime(m_mtb.m_tile_coord);
        // This flag is the only difference from action_hero_multi_attack_btn, which sets it to
        // true.
        attack_param.m_is_max_attack = false;
        MdNetParam net_param = MarchSelectModel.RequestMarch(attack_param);
        // Waits for the server reply before reading the error code.
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        int err_code = NetProtocol.GetErrCode(net_param, true);
        // On a non-zero code the window stays open. Any message is left to GetErrCode, which is
        // called with true.
        if (err_code != 0)
        {
            yield break;
        }


        // On success the window closes, the tile's model entry is refreshed, and map data is
        // requested again so the new march shows.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        MapModel.Fresh(m_mtb.m_tile_id);

        MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());

        yield break;
    }

    /// <summary>
    /// Same checks and request as action_hero_attack_btn, but with m_is_max_attack set to true.
    /// </summary>
    public IEnumerator action_hero_multi_attack_btn(Hashtable hash_param)
    {
        //验证是否有出征书
        int stone_building_level = BuildingModel.GetMaxLevelByFunction(6);
        if (stone_building_level <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(20177));
            yield break;
        }
        //验证行军队列数
        if (MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10194));
            yield break;
        }
        int max_march_distance = GameData.GetBasicFactor(81);
        max_march_distance = Mathf.RoundToInt(max_march_distance * (1 + BuffModel.GetTotalBuff(188, true) / 10000.0f));

        int distace = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), m_mtb.m_tile_coord));
        if (max_march_distance < distace)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10185));
            yield break;
        }

        MarchSelectParam attack_param = new MarchSelectParam();
        attack_param.m_has_dragon = true;
        attack_param.m_target_coord = m_mtb.m_tile_coord;
        attack_param.m_march_type = 5;
        attack_param.m_cost_time = (int)MapModel.GetTileArriveTime(m_mtb.m_tile_coord);
        attack_param.m_is_max_attack = true;
        MdNetParam net_param = MarchSelectModel.RequestMarch(attack_param);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        int err_code = NetProtocol.GetErrCode(net_param, true);
        if (err_code != 0)
        {
            yield break;
        }


        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        MapModel.Fresh(m_mtb.m_tile_id);

        MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());

        yield break;
    }

    public IEnumerator action_need_research_btn(Hashtable hash_param)
    {
        // Both the building-level check and the building-presence check show the same error text
        // through the Error window. Unlike SetErrorWindow, they send no status or button count.
        int level = BuildingModel.GetMaxLevelByFunction(2);
        if (level == 0)
        {
            Hashtable hash = new Hashtable();
            hash.Add("content", DocmData.GetErrorDesc(10007));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
            yield break;
        }
        if (!BuildingModel.HasBuilding(44))
        {
            Hashtable hash = new Hashtable();
            hash.Add("content", DocmData.GetErrorDesc(10007));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
            yield break;
        }
        // The tile level is 1-based, so level 1 reads index 0. This requires a level of at least 1
        // and a list with at least that many entries.
        int research_id = m_mtb.m_depend_research_id_list[m_mtb.m_tile_level - 1];//使用对应等级的研究id

        Hashtable param = new Hashtable();
        param.Add("page_status", 2);
        param.Add("tech_id", research_id);
        // The Research window gets a callback message that re-reads this tile once the research
        // changes.
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Research", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Opens the Error window with one button and the given status, which defaults to 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", status);
        hash.Add("content", content);
        hash.Add("button_num", 1);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
    }

    public IEnumerator action_improve_march_num(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), hash);
        yield break;

    }

    /// <summary>
    /// Two-button form of the error window. The callback messages and labels for each side are
    /// passed through as given.
    /// </summary>
    private void SetErrorWindow(string content, string left_callback, string right_callback, string left_btn_lb, string right_btn_lb, int status = 0, int buttom_num = 2)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", status);
        hash.Add("content", content);
        hash.Add("left_callback", left_callback);
        hash.Add("right_callback", right_callback);
        hash.Add("left_btn_lb", left_btn_lb);
        hash.Add("right_btn_lb", right_btn_lb);
        hash.Add("button_num", buttom_num);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
    }

}
