/*
 * Controls the HUD "More" menu. Opening notifies the HUD with btn_type MORE, loads the item list
 * and ad details, and renders them, and closing sends the matching closed notice. Item clicks
 * identify the entry by the index in the button's name, then either show an error for a missing
 * building, switch to the dragon scene for "Hero", or open the item's plugin with parameters from
 * GetParam. m_item_list is filled in action_open and then read by the click and subscript
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoreCtl : WindowBaseCtl
{ 
	private List<MoreBrief> m_item_list;

	public static void Init()
	{
		// Registered statically, so blog time updates reach action_set_subscript_active.
		MsgManager.AddListener("data:action_svr_blog_time_update", MsgHelper.Action("More", "action_set_subscript_active"));
	}

	IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		MsgManager.AddListener(MsgHelper.Action("refresh", "adv_data_refresh"), MsgHelper.Action(m_cur_plugin, "action_refresh_adv_window"));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		Hashtable param = new Hashtable();
		param.Add("btn_type", (int)HUD_BTN_TYPE.MORE);
		MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_open"), param);
		m_item_list = MoreModel.GetMoreBriefList();
		AddParam(hash_param, "item_list", m_item_list);
		AdvDetail adv_detail = AdvModel.GetAdvDetail();
		// refresh_adv defaults to true and is overridden only when the caller passes a bool.
		bool refresh_adv = true;
		if (hash_param.ContainsKey("refresh_adv")) 
		{
			refresh_adv = (bool)hash_param["refresh_adv"];
		}
        AddParam(hash_param, "refresh_adv", refresh_adv);
        AddParam(hash_param, "adv_detail", adv_detail);
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
		Hashtable param = new Hashtable();
		param.Add("btn_type", (int)HUD_BTN_TYPE.MORE);
		MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_closed"), param);
	}

	public IEnumerator action__d_item(Hashtable hash_param)
	{
		Transform button = hash_param["button"] as Transform;
		List<string> param = Util.GetParamList(button.name);
		int idx = 0;
		// The index comes from the first parameter in the button name: a name that yields "2"
		// selects m_item_list[2], and a value that fails to parse leaves idx at 0.
		int.TryParse(param[0], out idx);
		MoreBrief item = m_item_list[idx];
		string plugin_name = item.m_plugin_name;
		string err_string = string.Empty;
		if (this.CheckNeedCloseSelf(plugin_name, out err_string))
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
			// Waits one frame after broadcasting the close, then opens the error window.
			yield return new WaitForEndOfFrame();
			this.SetErrorWindow(err_string);
			yield break;
		}
		MoreBrief item_tmp = m_item_list[idx];
		// Entries with m_sld_close close this menu first, and then the chosen target opens.
		if (item_tmp.m_sld_close)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		}
		if (plugin_name == "Hero")
		{
            //条件判断
		    bool isDargonUnlock = DragonModel.IsSelfDragonUnlock();
            if (isDargonUnlock)
            {
                MdUtil.SwitchToDargonScene();
            }
            else
            {
                Hashtable hash_table = new Hashtable();
                hash_table.Add("content", DocmData.GetErrorDesc(10209));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
            }
		}
		else
		{
			Hashtable has_param = GetParam(plugin_name, m_item_list[idx].m_id);
			MsgManager.Broadcast(MsgHelper.Action(plugin_name, "action_open"), has_param);
		}
	}//action__d_item

	public IEnumerator action_set_subscript_active(Hashtable hash_param)
	{
		if (hash_param.ContainsKey("plugin_name"))
		{
			string plugin_name = (string)hash_param["plugin_name"];
			if (!string.IsNullOrEmpty(plugin_name))
			{
				// Matches the first entry with this plugin name, clears its subscript flag and
				// writes it back at the same index, so the list order stays the same.
				for (int i = 0; i < m_item_list.Count; ++i)
				{
					if (m_item_list[i].m_plugin_name == plugin_name)
					{
						MoreBrief item_temp = m_item_list[i];
						item_temp.m_show_subscriptes = false;
						m_item_list.RemoveAt(i);
						m_item_list.Insert(i, item_temp);
                        // The map is cleared and rebuilt with only the updated list before
                        // rendering; with no match, rendering uses the map as it arrived.
                        ClearParam(hash_param);
                        AddParam(hash_param, "item_list", m_item_list);
						break;
					}
				}
				RenderView(hash_param);
			}
		}
		yield break;
	}//action_set_subscript_active

    #region 私有方法
	private bool CheckNeedCloseSelf(string plugin_name, out string err_string)
	{
		bool result = false;
		err_string = string.Empty;
		int level = 0;
		// Citywall, Forge, Research and March need a building of that function: a max level of 0
		// returns true along with the matching error text. Edit never returns true; it only clears
		// the FreeMap selection and colours while building mode is on.
		switch (plugin_name)
		{
			case "Citywall":
				{
					level = BuildingModel.GetMaxLevelByFunction(BuildingFunctionType.WALL);
					if (level == 0)
					{
						result = true;
						err_string = DocmData.GetErrorDesc(10188);
					}
				}
				break;
			case "Forge":
				{
					level = BuildingModel.GetMaxLevelByFunction(BuildingFunctionType.FORGE);
					if (level == 0)
					{
						result = true;
						err_string = DocmData.GetErrorDesc(10187);
					}
				}
				break;
			case "Research":
				{
					level = BuildingModel.GetMaxLevelByFunction(BuildingFunctionType.RESEARCH);
					if (level == 0)
					{
						result = true;
						err_string = DocmData.GetErrorDesc(10186);
					}
				}
				break;
			case "March":
				{
					level = BuildingModel.GetMaxLevelByFunction(BuildingFunctionType.WAR);
					if (level == 0)
					{
						result = true;
						err_string = DocmData.GetErrorDesc(20177);
					}
				}
				break;
			case "Edit":
				{
					FreeMapCtl edit_tl = Util.GetOneWidget<FreeMapCtl>(SceneManager.GetPluginTrans("FreeMap"));
					if (edit_tl.BuildingMode)
					{
						MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
						MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_reset_obj_color"), new Hashtable());
					}
				}
				break;
		}
		return result;
	}//!CheckNeedCloseSelf

	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable has_table = new Hashtable();
		has_table.Add("status", status);
		has_table.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), has_table);
	}

	private Hashtable GetParam(string plugin_name, int id)
	{
		Hashtable has_param = new Hashtable();
		// Only HelpInfo gets a source type marking the jump as coming from the HUD More menu. The
		// petition and report ids get their starting status, and every other target gets an empty
		// map.
		switch (plugin_name)
		{
			case "HelpInfo":
				has_param.Add("src_type", (int)GUIDE_JUMP_TYPPE.HUD_MORE);
				break;
		}
		if (id == (int)MORE_TYPE.PETITION)
		{
			has_param.Add("status", (int)PETITION_TYPE.NORMAL);
		}
		else if (id == (int)MORE_TYPE.REPORT)
		{
			has_param.Add("status", (int)REPORT_TYPE.BASIC);
		}
		return has_param;
	}//GetParam
    #endregion

	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		// The close is broadcast to "More" by name, and the view is then rendered with the
		// incoming map.
		MsgManager.Broadcast(MsgHelper.Action("More", "action_close"));
		RenderView(hash_param);
		yield break;
	}

}//class
