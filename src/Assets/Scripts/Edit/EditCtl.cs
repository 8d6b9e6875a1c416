/*
 * Controls the city layout edit mode, which runs only on the FreeMap scene. Opening it on any
 * other scene shows an error and closes again. Otherwise it closes other windows and Main, resets
 * its state, starts EditModel and caches the picked-up building lists for categories 0 to 4, which
 * the tab handlers map to build, small, medium, large and huge. Scene messages registered in Init
 * and the button handlers pick buildings up, put them back, toggle erase mode and switch tabs.
 * Each change reloads the affected list through check_set_list and rebroadcasts
 * action_update_building_list, which passes all five lists and the current one to the view.
 * Closing ends the edit in EditModel, reopens Main and asks FreeMap for a forced city list update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;

public class EditCtl :WindowBaseCtl
{
	public EditCtl ()
	{}
	/// <summary>
	/// When true, a click on a scene building picks it up, and a click on a list item leaves erase
	/// mode instead of placing the building.
	/// </summary>
	bool m_is_erase_model = false;
	bool m_show_pick_up = false;
	/// <summary>
	/// This is the position last reported by action_moving_building and is used by the pick-up
	/// button; -1 means no position has been reported yet.
	/// </summary>
	int m_pos_id = -1;
	int m_cur_building_type = 0;//记录当前点击的是哪个类型的建筑。
	bool has_pick_up_all_btn = false;

	/// <summary>
	/// This holds the list for the current tab; indices taken from list item clicks refer to it, so
	/// it has to match what the view was last given.
	/// </summary>
	List <EditBuildingBasic> m_ebb_list = new List <EditBuildingBasic>();
	List <EditBuildingBasic> m_small_list=new List<EditBuildingBasic>();
	List <EditBuildingBasic> m_build_list=new List<EditBuildingBasic>();
	List <EditBuildingBasic> m_medium_list=new List<EditBuildingBasic>();
	List <EditBuildingBasic> m_large_list=new List<EditBuildingBasic>();
	List <EditBuildingBasic> m_huge_list=new List<EditBuildingBasic>();

	public static void Init(){
		// Scene building clicks and moves are forwarded to this controller's handlers; this has to
		// run before editing for those messages to arrive.
		MsgManager.AddListener(MsgHelper.Action("scene","action_scene_click_building"),MsgHelper.Action("Edit","action_building_click_handle"),false);
		MsgManager.AddListener(MsgHelper.Action("scene","action_moving_building"),MsgHelper.Action("Edit","action_moving_building"),false);
	}

	public override IEnumerator action_open (Hashtable map)
	{

		// A nonzero result means the current scene is anything other than FreeMap.
		if(string.Compare(SceneManager.GetCurScene(),"FreeMap")!=0)
		{
			Hashtable hash_table=new Hashtable();
			hash_table.Add("content",DocmData.GetErrorDesc(10215));
			MsgManager.Broadcast(MsgHelper.Action("Error","action_open"),hash_table);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			yield break;
		}
		MdUtil.CloseAllWindow();
		//调用父类的 action_open.Call父类之前要关掉主命令窗口。
		MsgManager.Broadcast(MsgHelper.Action("Main","action_close"),new Hashtable());
		// The base open is awaited before the state is reset and the lists are read.
		yield return StartCoroutine(base.action_open(map));
		int status = 0;
		// status defaults to 0 when the caller does not give one.
		if(map.ContainsKey("status"))
		{
			status = (int)map["status"];
		}
		m_cur_building_type = 0;
		m_is_erase_model = false;
		m_show_pick_up = false;
		m_pos_id = -1;

		EditModel.Init ();
		EditModel.isEdit = true;
		
		AddParam (map, "status", status);

		// Each category's list is cached so that updates can pass all five to the view.
		m_small_list = EditModel.GetPickedUpList (1);
		m_medium_list = EditModel.GetPickedUpList (2);
		m_large_list = EditModel.GetPickedUpList (3);
		m_huge_list = EditModel.GetPickedUpList (4);
		m_build_list = EditModel.GetPickedUpList (0);

		RenderView (map);
		// The edit is started in EditModel only after the view has rendered.
		EditModel.SetBeginEdit ();

		MsgManager.Broadcast(MsgHelper.Action("FreeMap","action_edit_start"),new Hashtable());
	}

	public override IEnumerator action_close (Hashtable map)
	{
		// The isEdit check makes the end-of-edit steps run once; a second close only renders.
		if (EditModel.isEdit) {
			EditModel.isEdit = false;
			MsgManager.Broadcast(MsgHelper.Action("Main","action_open"),null);
			Hashtable param = new Hashtable ();
			param.Add("force",true);
			MsgManager.Broadcast (MsgHelper.Action ("FreeMap", "action_svr_city_list_update"), param);
			RenderView (map);
			EditModel.SetEndEdit();
			EditModel.CleanDecorationDic();
			
			MsgManager.Broadcast(MsgHelper.Action("FreeMap","action_edit_end"),new Hashtable());
		} else {
			RenderView (map);
		}
		yield break;
	}

	IEnumerator action_close_btn(Hashtable map)
	{
		// With unsaved changes, a two-button confirm box is shown whose right button runs
		// action_edit_cancle; without changes, cancel runs at once.
		if (EditModel.hasLocalChange) {
			Hashtable err_param = new Hashtable();
			err_param.Add("status",(int)Enum_Error.CONFIRM);
			err_param.Add("button_num", (int)Enum_Button_Num.TWO_BUTTON);
			err_param.Add("content",DocmData.GetErrorDesc (10137));
			err_param.Add("right_callback",MsgHelper.Action("Edit","action_edit_cancle"));
			MsgManager.Broadcast(MsgHelper.Action("Error","action_open"), err_param);
		} else {
			MsgManager.Broadcast(MsgHelper.Action("Edit","action_edit_cancle"), new Hashtable());
		}
		yield break;
	}

	IEnumerator action_edit_cancle(Hashtable map)
	{

		MsgManager.Broadcast(MsgHelper.Action("Main","action_open"),null);
		MsgManager.Broadcast(MsgHelper.Action("FreeMap","action_edit_cancle"), new Hashtable());
		// The close that follows still sees isEdit set, so it carries out the end-of-edit steps.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	IEnumerator action_erase_model_btn(Hashtable map)
	{
		// Each press flips the mode, and EditModel receives 1 for erase and 0 for normal.
		m_is_erase_model = !m_is_erase_model;
		AddParam (map, "is_erase_model", m_is_erase_model);
		if(m_is_erase_model){
			EditModel.SetEditMode(1);
		}else{
			EditModel.SetEditMode(0);
		}
		MsgManager.Broadcast(MsgHelper.Action("system", "action_select_erase_model"), new Hashtable());
		RenderView (map);
		yield break;
	}

	IEnumerator action_pick_up_all_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_pick_up_all_building"), new Hashtable());

		// The flag is set to true first, so the toggle handler turns erase mode off once it runs.
		m_is_erase_model = true;
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_erase_model_btn"), new Hashtable ());
		// All five lists are reloaded, because picking up everything can change every category.
		check_set_list (1);
		check_set_list (0);
		check_set_list (2);
		check_set_list (3);
		check_set_list (4);
	
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), new Hashtable());

		Hashtable param = new Hashtable();
		param.Add("moving", false);
		// The moving-building handler receives moving set to false, so it also defaults can_save
		// to true.
		MsgManager.Broadcast(MsgHelper.Action("scene","action_moving_building"), param);
		yield break;
	}
	
	IEnumerator action_save_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("FreeMap","action_edit_save"), new Hashtable());
		yield break;
	}

	IEnumerator action_moving_building(Hashtable map)
	{
		bool moving=(bool)map["moving"];
		
		// can_save is the opposite of moving unless it is given: moving true with no can_save
		// gives false.
		bool can_save=!moving;
		if(map.Contains("can_save"))
		{
			can_save = (bool)map["can_save"];
		}
		AddParam(map,"can_save",can_save);
		AddParam(map,"moving",moving);
		
		//获取建筑的pos_id
		if (map.Contains ("pos_id")) {
			// The position is kept for the pick-up button, and the building and its attributes are
			// looked up for the view.
			m_pos_id = (int)map ["pos_id"];
			BuildingBasic bb=EditModel.GetBuildingBasicByPos(m_pos_id);
			AddParam(map,"building_basic",bb);
			AddParam(map,"building_attribute",BuildingModel.GetBuildingAttribute(bb.m_id));
		}
		
		RenderView (map);
		yield break;

	}

	IEnumerator action_pick_up_btn(Hashtable map)
	{
		// The position is added to the picked-up set, its category comes from its space info, and
		// only that category's list is reloaded.
		EditModel.AddPickUpPos (m_pos_id);
		SpaceInfo info = EditModel.GetOneSpaceInfo (m_pos_id);
		m_cur_building_type = EditModel.GetEditBuildType (info);
		check_set_list (m_cur_building_type);
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), new Hashtable());

		MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_pick_up_button"), new Hashtable());
		RenderView (map);
		yield break;
	}

	IEnumerator action_free_edit_page(Hashtable map)
	{
		RenderView (map);
		yield break;
	}

	IEnumerator action_single_edit_page(Hashtable map){
		AddParam (map, "pos_id", map ["pos_id"]);
		RenderView (map);
		yield break;
	}

	IEnumerator action_update_building_list(Hashtable map)
	{
		m_ebb_list = new List<EditBuildingBasic> ();
		// The current category's list is reloaded here, so list item indices match what the view
		// receives.
		m_ebb_list = EditModel.GetPickedUpList (m_cur_building_type);
		AddParam (map, "building_list", m_ebb_list);

		//要传全部的
		AddParam (map, "small_list", m_small_list);
		AddParam (map, "medium_list", m_medium_list);
		AddParam (map, "build_type_list", m_build_list);
		AddParam (map, "large_list", m_large_list);
		AddParam (map, "huge_list", m_huge_list);

		// re_pos defaults to true; a list item click passes false.
		if (map.ContainsKey ("re_pos")) {
			AddParam (map, "re_pos", map["re_pos"]);
		} else {
			AddParam (map, "re_pos", true);
		}
		AddParam (map, "m_cur_building_type", m_cur_building_type);

		RenderView (map);
		yield break;
	}

	IEnumerator action__d_building_list_item(Hashtable map)
	{
		if (m_is_erase_model) {
			MsgManager.Broadcast(MsgHelper.Action("Edit", "action_erase_model_btn"),new Hashtable());				
		} else {
			// The item index is read from the clicked button's name; if it fails to parse,
			// TryParse leaves it at 0.
			UnityEngine.Transform trans = (UnityEngine.Transform)map ["button"];
			List<string> str_list = Util.GetParamList (trans.name);
			int idx = 0;
			int.TryParse (str_list [0], out idx);
			EditBuildingBasic ebb = m_ebb_list [idx];
			//找到该建筑的位置id
			int pos_id = ebb.m_pos_list [m_ebb_list[idx].m_pos_list.Count - 1];
			// The last position in the entry's list is used; -1 is not removed from the picked-up
			// set but is still sent to FreeMap.
			if (pos_id != -1) {
				EditModel.RemovePickUpPos (pos_id);
			}
			Hashtable map1 = new Hashtable ();
			map1.Add ("pos_id", pos_id);
			map1.Add ("building_id", m_ebb_list[idx].m_building_basic.m_id);

			// FreeMap receives both the position and the building id for placing the building.
			MsgManager.Broadcast (MsgHelper.Action ("FreeMap", "action_settle_down_building"), map1);
			check_set_list (m_cur_building_type);
			Hashtable param = new Hashtable ();
			param.Add ("re_pos", false);
			MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_update_building_list"), param);
		}
		yield break;
	}

	IEnumerator action_building_click_handle(Hashtable map){
		// Scene clicks pick buildings up only while erase mode is on; otherwise they are ignored
		// here.
		if (m_is_erase_model) {
			int pos_id  = (int)map["pos_id"];
			EditModel.AddPickUpPos(pos_id);
			SpaceInfo info = EditModel.GetOneSpaceInfo (pos_id);
			m_cur_building_type = EditModel.GetEditBuildType (info);
			check_set_list (m_cur_building_type);
			MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_update_building_list"), new Hashtable());
		}
		yield break;
	}

	//切换 建造,小型,中型,大型,超大型 列表.
	IEnumerator action_build_tab_btn(Hashtable map){
		// Each tab handler sets the category and passes the caller's map on, so re_pos can come
		// from the caller.
		m_cur_building_type = 0;
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), map);
		yield break;
	}

	IEnumerator action_small_tab_btn(Hashtable map){
		m_cur_building_type = 1;
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), map);
		yield break;
	}

	IEnumerator action_medium_tab_btn(Hashtable map){
		m_cur_building_type = 2;
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), map);
		yield break;
	}

	IEnumerator action_large_tab_btn(Hashtable map){
		m_cur_building_type = 3;
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), map);
		yield break;
	}

	IEnumerator action_huge_tab_btn(Hashtable map){
		m_cur_building_type = 4;
		MsgManager.Broadcast(MsgHelper.Action("Edit", "action_update_building_list"), map);
		yield break;
	}

	private void check_set_list(int curr_type)
	{
		// Any other type leaves all five lists unchanged.
		switch (curr_type) {
			case 0:
				m_build_list = EditModel.GetPickedUpList (0);
				break;
			case 1:
				m_small_list = EditModel.GetPickedUpList (1);
				break;
			case 2:
				m_medium_list = EditModel.GetPickedUpList (2);
				break;
			case 3:
				m_large_list = EditModel.GetPickedUpList (3);
				break;
			case 4: 
				m_huge_list = EditModel.GetPickedUpList (4);
				break;
		}
	}
}
