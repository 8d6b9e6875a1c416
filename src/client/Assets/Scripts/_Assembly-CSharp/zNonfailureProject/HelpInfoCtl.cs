/*
 * Opens a help window for a source type, id, level and content, gets a LevelHelpInfo from
 * HelpModel and routes it by display type to a page message. Types 1, 2 and 4 go to the build
 * page, 0 to the word page and 3 to the equipment page; the build and word handlers here add
 * re_pos and render. Source type 1000 is tied to a building position, whose detail is shown on the
 * build page and whose live level is used on refresh. A server city list update rebuilds the help
 * info without repositioning. The remove button opens a Destroy window whose callback closes all
 * windows.
 */
using System.Collections;
using UnityEngine;

public class HelpInfoCtl : WindowBaseCtl
{
	public HelpInfoCtl()
	{
	}
	
	public override IEnumerator action_init(Hashtable map)
	{
		yield return StartCoroutine(base.action_init(map));
		// The listener is added once at init, so every later city list update triggers
		// action_refresh_data.
		MsgManager.AddListener("data:action_svr_city_list_update", MsgHelper.Action("HelpInfo", "action_refresh_data"), false);
	}
	
	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		// src_type must be present and boxed as int, id as long and lv as int; unboxing to any
		// other type throws InvalidCastException.
		m_src_type = (int)map["src_type"];

		// id and lv keep their previous values when absent, while content is reset to empty each
		// open.
		if (map.ContainsKey("id"))
		{
			m_id = (long)map["id"];
		}
		if (map.ContainsKey("lv"))
		{
			m_lv = (int)map["lv"];
		}
		m_content = string.Empty;
		if (map.ContainsKey("content"))
		{
			m_content = (string)map["content"];
		}
		RenderView(map);
		LevelHelpInfo help_info = HelpModel.GetHelpInfo(m_src_type, m_id, m_lv, m_content);
		// building_pos is required only for source type 1000 and is read after the help info is
		// fetched.
		if (m_src_type == 1000)
		{
			m_building_pos = (int)map["building_pos"];
		}
		Hashtable param = new Hashtable();
		param.Add("help_info", help_info);
		switch (help_info.m_display_type)
		{
		case 1:
		case 2:
		case 4:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_build_help_page"), param);
			break;
		case 0:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_word_help_page"), param);
			break;
		case 3:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_equipment_info_page"), param);
			break;
		default:
			Debug.Log("HELP_INTO_DISPLAY_TYPE error!");
			break;
		}
	}
	
	public override IEnumerator action_close(Hashtable map)
	{
		// Closing only renders the view; it does not call base.action_close as opening does.
		RenderView(map);
		yield break;
	}

	public IEnumerator action_refresh_data (Hashtable hash_param)
	{
		LevelHelpInfo help_info;
		// For a building the current level is read from BuildingModel rather than m_lv, so an
		// upgrade since opening shows the new level.
		if(m_src_type == 1000)
		{
			BuildingDetail bd = BuildingModel.GetBuildingDetailByPos(m_building_pos);
			help_info = HelpModel.GetHelpInfo(m_src_type,m_id,bd.m_level,string.Empty);
		}
		else
		{
			help_info = HelpModel.GetHelpInfo(m_src_type,m_id,m_lv,m_content);
		}
		
		Hashtable param = new Hashtable();
		param.Add("help_info", help_info);
		// Refreshes pass re_pos false, while a first open leaves it out and the page handlers
		// default it to true.
		param.Add("re_pos", false);
		switch (help_info.m_display_type)
		{
		case 1:
		case 2:
		case 4:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_build_help_page"), param);
			break;
		case 0:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_word_help_page"), param);
			break;
		case 3:
			MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open_equipment_info_page"), param);
			break;
		default:
			Debug.Log("HELP_INTO_DISPLAY_TYPE error!");
			break;
		}
		yield break;
	}
	
	public IEnumerator action_close_btn(Hashtable map)
	{
		// The close message carries a null table, which action_close passes straight to
		// RenderView.
		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_close"), null);
		yield break;
	}
	
	private IEnumerator action_open_build_help_page(Hashtable map)
	{
		LevelHelpInfo help_info = (LevelHelpInfo)map["help_info"];
		bool re_pos = true;
		if(map.ContainsKey("re_pos"))
		{
			re_pos =  (bool)map["re_pos"];
		}
		AddParam(map, "re_pos", re_pos);
		AddParam(map, "help_info", help_info);
		// Sources other than 1000 get a placeholder detail with m_id -1 instead of a real
		// building.
		if (m_src_type == 1000)
		{
			AddParam(map, "building_detail", BuildingModel.GetBuildingDetailByPos(m_building_pos));
		}
		else
		{
			AddParam(map, "building_detail", new BuildingDetail
			{ 
				m_id = -1
			});
		}
		RenderView(map);
		yield break;
	}
	
	public IEnumerator action_remove_btn(Hashtable map)
	{
		Hashtable param = new Hashtable();
		param.Add("building_pos", m_building_pos);
		// The callback is named from m_cur_plugin, so the Destroy window reports back to this
		// controller.
		param.Add("destroy_callback", MsgHelper.Action(m_cur_plugin, "action_remove_callback"));
		MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_open"), param);
		yield break;
	}
	
	public IEnumerator action_remove_callback(Hashtable map)
	{
		MdUtil.CloseAllWindow(string.Empty);
		yield break;
	} 

	private IEnumerator action_open_word_help_page(Hashtable map)
	{
		LevelHelpInfo help_info = (LevelHelpInfo)map["help_info"];
		bool re_pos = true;
		if(map.ContainsKey("re_pos"))
		{
			re_pos =  (bool)map["re_pos"];
		}
		AddParam(map, "re_pos", re_pos);
		AddParam(map, "help_info", help_info);
		RenderView(map);
		yield break;
	}

	private long m_id = 0;
	private int m_building_pos = 0;
	private int m_lv = -1;
	/// <summary>
	/// m_src_type starts at 1000, the building type, until action_open sets it.
	/// </summary>
	private int m_src_type = 1000;
	private string m_content = string.Empty;
	
	
}
