/*
 * For each of the four build area types (dragon/animal, special, economic and civil), this
 * collects the list of building briefs, the current and maximum counts and a multiple-build flag,
 * plus the gem count, into the open map and renders it. Clicking a list item reads the building id
 * back out of the item's name and broadcasts a detail-open request. The back and edit buttons
 * close this window through broadcast messages. m_location_pos is forwarded as building_pos with
 * every detail request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CreateBuildingCtl : WindowBaseCtl {
    /// <summary>
    /// Sent as building_pos with each detail request; -1 is its initial value.
    /// </summary>
    private int m_location_pos = -1;
	//--------------------------------------------
	//   Action
	//--------------------------------------------	
	public CreateBuildingCtl() {
	}

    public override IEnumerator action_open(Hashtable map) {
        // Waits for the base open to finish before the map is filled and rendered.
        yield return StartCoroutine(base.action_open(map));
        // Key names, including the spelling has_multple, must match the view exactly. The view
        // casts each entry straight to int, bool or List, so a missing key throws on unboxing.
        AddParam(map, "dragon_list", BuildingModel.GetBuildingBriefList(CanBuildAreaType.DRAGON_ANIMAL));
        AddParam(map, "dragon_cur_num", BuildingModel.GetCurBuildingNum(CanBuildAreaType.DRAGON_ANIMAL));
        AddParam(map, "dragon_max_num", BuildingModel.GetMaxBuildingNum(CanBuildAreaType.DRAGON_ANIMAL));
        AddParam(map, "dragon_has_multple", BuildingModel.HasCanBuildMultiple(CanBuildAreaType.DRAGON_ANIMAL));
        AddParam(map, "special_list", BuildingModel.GetBuildingBriefList(CanBuildAreaType.SPECIAL));
        AddParam(map, "special_cur_num", BuildingModel.GetCurBuildingNum(CanBuildAreaType.SPECIAL));
        AddParam(map, "special_max_num", BuildingModel.GetMaxBuildingNum(CanBuildAreaType.SPECIAL));
        AddParam(map, "special_has_multple", BuildingModel.HasCanBuildMultiple(CanBuildAreaType.SPECIAL));
        AddParam(map, "economic_list", BuildingModel.GetBuildingBriefList(CanBuildAreaType.ECONOMIC));
        AddParam(map, "economic_cur_num", BuildingModel.GetCurBuildingNum(CanBuildAreaType.ECONOMIC));
        AddParam(map, "economic_max_num", BuildingModel.GetMaxBuildingNum(CanBuildAreaType.ECONOMIC));
        AddParam(map, "economic_has_multple", BuildingModel.HasCanBuildMultiple(CanBuildAreaType.ECONOMIC));
        AddParam(map, "civil_list", BuildingModel.GetBuildingBriefList(CanBuildAreaType.CIVIL));
        AddParam(map, "civil_cur_num", BuildingModel.GetCurBuildingNum(CanBuildAreaType.CIVIL));
        AddParam(map, "civil_max_num", BuildingModel.GetMaxBuildingNum(CanBuildAreaType.CIVIL));
        AddParam(map, "civil_has_multple", BuildingModel.HasCanBuildMultiple(CanBuildAreaType.CIVIL));
        AddParam(map, "gems_num", UserData.GetGems());
        RenderView(map);
        yield break;
	}
    public IEnumerator action__d_building_list_item(Hashtable map) {
        BuildingDetailOpen(map);
        yield break;
    }
    private void BuildingDetailOpen(Hashtable map) {
        Transform cur_button = (Transform)map["button"];
        // The view prefixes each item's name with the building id through Util.AddParam, so the
        // first parameter parsed back here is that id. int.Parse throws if it isn't numeric.
        int id = int.Parse(Util.GetParamList(cur_button.name)[0]);
        int building_area_type = BuildingModel.GetAreaTypeById(id);
        // Checked per area of the clicked id, not per list section, so the detail window can tell
        // whether that area is already full.
        bool is_building_area_max = BuildingModel.IsBuildingMaxInArea(building_area_type);
        Hashtable hash1 = new Hashtable();
        hash1.Add("building_pos", m_location_pos);
        hash1.Add("id", id);
        hash1.Add("create", true);
        hash1.Add("is_building_area_max", is_building_area_max);
        MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_open"), hash1);
    }
    public IEnumerator action_back_btn(Hashtable map) {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
    public override IEnumerator action_close(Hashtable map) {
        yield return StartCoroutine(base.action_close(map));
        RenderView(map);
        yield break;
    }
    public IEnumerator action_edit_btn(Hashtable map) {
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        // Opens the editor with status 0 before closing this window, then tells FreeMap to clear
        // its selection and reset object colours.
        MsgManager.Broadcast(MsgHelper.Action("Edit", "action_open"), hash);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_reset_obj_color"), new Hashtable());
        RenderView(map);
        yield break;
    }
}
