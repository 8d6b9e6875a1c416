/*
 * Controls the castle overview screens. It opens the base view for the center building, collects
 * summary and per-category data from the castle, building, buff and user models into the parameter
 * table, and renders it. Most handlers are coroutines named after the action they answer and
 * follow ClearParam, AddParam, RenderView. List items read an id from the clicked button's name
 * and broadcast action_open to TroopDetail or CitywallTroopDetail, with a dismiss callback that
 * re-renders the troops page without repositioning. Back buttons and the rename flow go through
 * broadcast messages, and coordinate actions switch to the world map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleCtl : BuildingBaseCtl
{
    int level = 0;
    /// <summary>
    /// Links the refresh/city_name_change message, which action_edit_name_btn passes to the rename
    /// dialog as its callback, to action_refresh_city_name on Castle, so a rename re-renders this
    /// screen.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("refresh", "city_name_change"),
            MsgHelper.Action("Castle", "action_refresh_city_name"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // When the caller gives no position, it uses the center building's position, so the base
        // open always receives building_pos.
        if (hash_param.ContainsKey("building_pos") == false)
        {
            int building_pos = BuildingModel.GetPosByType((int)BuildingType.CENTER);
            hash_param.Add("building_pos", building_pos);
        }

        // Waits for the base open to finish before the overview data is gathered and rendered.
        yield return StartCoroutine(base.action_open(hash_param));

        GetOverviewList(hash_param);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        // Clears the parameters and renders again once the base close has completed.
        ClearParam(hash_param);
        RenderView(hash_param);
    }

    IEnumerator action_overview_group_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        // Carries the incoming re_position flag into the render parameters; the back-button
        // handlers send it as false so the group page returns without repositioning.
        if (hash_param.Contains("re_position") == true)
        {
            AddParam(hash_param, "re_position", hash_param["re_position"]);
        }

        GetOverviewList(hash_param);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// The first parameter in the button's name is the resource id. If it does not parse, an error
    /// is logged and nothing is rendered.
    /// </summary>
    IEnumerator action__d_production_detail(Hashtable hash_param)
    {
        Transform obj_tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(obj_tran.name);
        int Id = 0;
        if (!int.TryParse(param_list[0], out Id))
        {
            Debug.LogError("param error");
        }
        else
        {
            ResourceBonusDetail detail = CastleModel.GetResourceBonusDetailById(Id,-1);
            AddParam(hash_param, "res_bonus", detail);
            RenderView(hash_param);
        }

        yield break;
    }

    IEnumerator action__d_troop_list_item(Hashtable hash_param)
    {
        Transform obj_tran = (Transform)hash_param["button"];
        List<string> info = Util.GetParamList(obj_tran.name);
        // int.Parse throws a FormatException if the first name parameter is not numeric, unlike
        // the TryParse used in the production handler.
        int troop_id = int.Parse(info[0]);

        Hashtable table = new Hashtable();
        table.Add("troop_id", troop_id);
        // The dismiss callback points back at this plugin, so closing the troop detail refreshes
        // the troops page.
        table.Add("dismiss_callback", MsgHelper.Action(m_cur_plugin, "action_dismiss_callback"));

        MsgManager.Broadcast(MsgHelper.Action("TroopDetail", "action_open"), table);
        yield break;
    }

    IEnumerator action__d_fort_list_item(Hashtable hash_param)
    {//城防市民详情
        Transform obj_tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(obj_tran.name);
        int troop_id = int.Parse(param_list[0]);
        Hashtable phash = new Hashtable();

        phash.Add("troop_id", troop_id);
        phash.Add("dismiss_callback", MsgHelper.Action(m_cur_plugin, "action_dismiss_callback"));

        MsgManager.Broadcast(MsgHelper.Action("CitywallTroopDetail", "action_open"), phash);
        yield break;
    }

    IEnumerator action__d_defend_troops_list_item(Hashtable hash_param)
    {
        Transform obj_tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(obj_tran.name);
        int troop_id = int.Parse(param_list[0]);
        Hashtable hash_temp = new Hashtable();
        hash_temp.Add("troop_id", troop_id);
        hash_temp.Add("dismiss_callback", MsgHelper.Action(m_cur_plugin, "action_dismiss_callback"));

        MsgManager.Broadcast(MsgHelper.Action("TroopDetail", "action_open"), hash_temp);
        yield break;
    }

    /// <summary>
    /// Re-runs action_overview_troops_item with re_pos false, so the troop list refreshes in place
    /// after a detail window is dismissed.
    /// </summary>
    IEnumerator action_dismiss_callback(Hashtable hash_param)
    {
        Hashtable hash_temp = new Hashtable();
        hash_temp.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_overview_troops_item"), hash_temp);
        yield break;
    }


    IEnumerator action_edit_name_btn(Hashtable hash_param)
    {

        Hashtable table = new Hashtable();
        // The rename dialog receives the message that Init linked to action_refresh_city_name as
        // its callback, along with an empty callback_param table.
        table.Add("callback", MsgHelper.Action("refresh", "city_name_change"));
        Hashtable cparam = new Hashtable();

        table.Add("callback_param", cparam);
        table.Add("status", 1);//1:开启充值，0:关闭入口

        MsgManager.Broadcast(MsgHelper.Action("EditName", "action_open"), table);

        yield break;
    }

    IEnumerator action_refresh_city_name(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_overview_city_item(Hashtable hash_param)
    {
        yield break;
    }

    IEnumerator action_overview_troops_item(Hashtable hash_param)
    {
        ClearParam(hash_param);

        long total_troops_num = CastleModel.GetTotalTroopNum();
        List<TroopBrief> total_troop_brief_list = CastleModel.GetToopList();
        long total_fort_num = CastleModel.GetTotalFortNum();
        List<CityWallBrief> total_fort_brief_list = CastleModel.GetFortList();
        // re_pos defaults to true when the message has no such key; the dismiss callback sends
        // false.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        AddParam(hash_param, "re_pos", re_pos);
        AddParam(hash_param, "total_troops_num", total_troops_num);
        AddParam(hash_param, "total_troop_brief_list", total_troop_brief_list);
        AddParam(hash_param, "total_fort_num", total_fort_num);
        AddParam(hash_param, "total_fort_brief_list", total_fort_brief_list);


        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Each of the four building categories gets a list, a current count and a maximum count under
    /// prefixed keys. Unlike the other handlers, it adds these to map without calling ClearParam
    /// first.
    /// </summary>
    IEnumerator action_overview_building_item(Hashtable map)
    {
        AddParam(map, "dragon_list", BuildingModel.GetBuildingAboutList((int)BuildingProperty.DEVELOP, true));
        AddParam(map, "dragon_cur_num", BuildingModel.GetCurBuildingNum((int)BuildingProperty.DEVELOP, true));
        AddParam(map, "dragon_max_num", BuildingModel.GetMaxBuildingNum((int)BuildingProperty.DEVELOP));


        AddParam(map, "special_list", BuildingModel.GetBuildingAboutList((int)BuildingProperty.SPECIAL, true));
        AddParam(map, "special_cur_num", BuildingModel.GetCurBuildingNum((int)BuildingProperty.SPECIAL, true));
        AddParam(map, "special_max_num", BuildingModel.GetMaxBuildingNum((int)BuildingProperty.SPECIAL));


        AddParam(map, "economic_list", BuildingModel.GetBuildingAboutList((int)BuildingProperty.OUTSIDE, true));
        AddParam(map, "economic_cur_num", BuildingModel.GetCurBuildingNum((int)BuildingProperty.OUTSIDE, true));
        AddParam(map, "economic_max_num", BuildingModel.GetMaxBuildingNum((int)BuildingProperty.OUTSIDE));

        AddParam(map, "civil_list", BuildingModel.GetBuildingAboutList((int)BuildingProperty.INSIDE, true));
        AddParam(map, "civil_cur_num", BuildingModel.GetCurBuildingNum((int)BuildingProperty.INSIDE, true));
        AddParam(map, "civil_max_num", BuildingModel.GetMaxBuildingNum((int)BuildingProperty.INSIDE));

        RenderView(map);
        yield break;
    }

    IEnumerator action_overview_list_item(Hashtable map)
    {
        yield break;
    }
    IEnumerator action_castle_detail_page_back_btn(Hashtable hash_param)
    {

        MsgManager.Broadcast(MsgHelper.Action("Castle", "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Renders the current parameters, then broadcasts action_overview_group_btn with re_position
    /// false so the group page returns without repositioning.
    /// </summary>
    IEnumerator action_building_list_back_btn(Hashtable hash_param)
    {
        RenderView(hash_param);

        Hashtable param = new Hashtable();
        param.Add("re_position", false);
        MsgManager.Broadcast(MsgHelper.Action("Castle", "action_overview_group_btn"), param);
        yield break;
    }
    IEnumerator action_troops_page_back_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("re_position", false);
        MsgManager.Broadcast(MsgHelper.Action("Castle", "action_overview_group_btn"), param);
        yield break;
    }
    IEnumerator action_production_page_back_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("re_position", false);
        MsgManager.Broadcast(MsgHelper.Action("Castle", "action_overview_group_btn"), param);
        yield break;
    }

    /// <summary>
    /// The wild id is read from the parent of the button, not the button itself, and converted to
    /// map coordinates. A non-numeric id only logs an error.
    /// </summary>
    IEnumerator action_go_btn(Hashtable hash_param)
    {
        Transform obj_tran = (Transform)hash_param["button"];

        List<string> param_list = Util.GetParamList(obj_tran.parent.name);
        long wild_id = 0;
        if (!long.TryParse(param_list[0], out wild_id))
        {
            Debug.LogError("param error");
        }
        else
        {
            Coord coord = CityModel.IdToCoord(wild_id);

            SwitchToWorldMap(coord);
        }
        yield break;
    }

    /// <summary>
    /// The current defence count is the sum of m_own over the defend troop list; for example,
    /// troops owning 40 and 60 give 100, which is compared with the maximum from GetDefendTroopNum.
    /// </summary>
    void GetOverviewList(Hashtable hash_param)
    {
        List<TroopBrief> Troops = CastleModel.GetDefendTroopList();
        int defendnum = 0;
        for (int i = 0; i < Troops.Count; i++)
        {
            defendnum += Troops[i].m_own;
        }
        CastleListBrief castle_list_brief = new CastleListBrief();
        castle_list_brief.troops_num = CastleModel.GetTotalTroopNum();
        castle_list_brief.fort_num = CastleModel.GetTotalFortNum();
        castle_list_brief.max_defend_num = CastleModel.GetDefendTroopNum();
        castle_list_brief.cur_defend_num = defendnum;
        castle_list_brief.resource_list_brief = CastleModel.GetResourceBrief();

        castle_list_brief.cur_can_building_inside = BuildingModel.GetCurBuildingNum((int)BuildingProperty.INSIDE, true);
        castle_list_brief.max_can_building_inside = BuildingModel.GetMaxBuildingNum((int)BuildingProperty.INSIDE);
        castle_list_brief.cur_can_building_outside = BuildingModel.GetCurBuildingNum((int)BuildingProperty.OUTSIDE, true);
        castle_list_brief.max_can_building_outside = BuildingModel.GetMaxBuildingNum((int)BuildingProperty.OUTSIDE);
        castle_list_brief.cur_can_building_special = BuildingModel.GetCurBuildingNum((int)BuildingProperty.SPECIAL, true);
        castle_list_brief.max_can_building_special = BuildingModel.GetMaxBuildingNum((int)BuildingProperty.SPECIAL);


        // The unlocked block count comes from the user's base data, and the maximum comes from
        // total buff 109.
        castle_list_brief.cur_can_unlock_space = UserData.GetBaseBasic().m_unlock_block;
        castle_list_brief.max_can_unlock_space = BuffModel.GetTotalBuff(109, true);

        AddParam(hash_param, "castle_list_brief", castle_list_brief);
    }

    public IEnumerator action_common_pos(Hashtable hash_param)
    {
        // The common_pos string is converted to map coordinates by Util.StringToCrood before
        // switching to the world map.
        string coord_str = (string)hash_param["common_pos"];
        Coord coord = new Coord();
        coord = Util.StringToCrood(coord_str);
        SwitchToWorldMap(coord);

        yield break;
    }

    IEnumerator action_position_desc(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The coordinates come from the text of the clicked label itself.
        string coord_str = button.GetComponent<UILabel>().text;
        Coord coord = new Coord();
        coord = Util.StringToCrood(coord_str);
        SwitchToWorldMap(coord);
        yield break;
    }

    /// <summary>
    /// Passes the coordinate's x and y on to the shared world-map switch.
    /// </summary>
    private void SwitchToWorldMap(Coord coord)
    {
        MdUtil.SwitchToWorldMap(coord.m_x, coord.m_y);
    }
}
