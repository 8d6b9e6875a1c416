/*
 * Shows the chest window's single page: a scrolling list whose rows are filled on demand from the
 * chest list and title that the controller passes to view_get_page. Opening always asks the
 * controller for action_get_page. Each page update shows or hides the crystal header and moves the
 * list's top anchor to match before resizing the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetView : WindowBaseView {
	private static string[] needAddWidgetObj = new string[]
	{
		"get_page",
        "get_crystal_bg",
	};

	TabGroup m_get_tab_group = new TabGroup();
	InstantianObjList m_get_matter_list_panel_inst = new InstantianObjList();
	List<Chest> m_chest_list = new List<Chest>();
	UIPlayTween m_play_tween;
    /// <summary>
    /// Local position of the list's top_left marker as laid out. It is recorded once in view_init
    /// so both the crystal and non-crystal layouts are computed from it rather than from an already
    /// moved value.
    /// </summary>
    Vector3 m_list_top_left_pos;

	public GetView()
	{
	}

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_get_tab_group.AddTab(m_ui_container["get_page"].transform);
		// Rows are filled by SetMatterListItem, which is registered as the dynamic callback below.
		m_get_matter_list_panel_inst.Init(m_ui_container["get_matter_list_panel"].transform, m_ui_container["get_matter_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical , false);
		m_list_top_left_pos = m_ui_container["get_matter_list_panel"]["top_left"].transform.localPosition;
		m_get_matter_list_panel_inst.SetDynamic(SetMatterListItem);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		int page_state = (int)Enum_Page_State.Get_Page;
		switch (page_state)
		{
		case (int)Enum_Page_State.Get_Page:
			MsgManager.Broadcast(MsgHelper.Action("Get", "action_get_page"), hash_param);
			break;
		default:
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(transform , false);
		if(max_box_collider != null) {max_box_collider.enabled = true;}

		if(m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	public void view_get_page(Hashtable hash_param)
	{
		SetGetPage(hash_param);
	}

	void SetGetPage(Hashtable hash_param)
	{
		CancelInvoke("UpdateGetPage");
		m_get_tab_group.SetTab("get_page");
        bool is_crystal = (bool)hash_param["is_crystal"];
        if(is_crystal)
        {
            m_ui_container["get_crystal_lb"].active = true;
            m_ui_container["get_crystal_bg"].active = true;
            m_ui_container["get_matter_list_panel"]["top_left"].transform.localPosition = m_list_top_left_pos;
        }
        else
        {
            // The height is measured before the header is hidden. The list then moves up by that
            // height plus 5, so a height of 80 moves a y of -100 to -15.
            float height = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["get_crystal_bg"].transform).size.y;
            m_ui_container["get_crystal_lb"].active = false;
            m_ui_container["get_crystal_bg"].active = false;
            m_ui_container["get_matter_list_panel"]["top_left"].transform.localPosition = 
                new Vector3(m_list_top_left_pos.x,m_list_top_left_pos.y+height +5f, m_list_top_left_pos.z);
        }
        // Kept so SetMatterListItem can index it, and it is replaced before the list is resized
        // below.
        m_chest_list = (List<Chest>)hash_param["chest_list"];
		string window_title = (string)hash_param["window_title"];
		m_ui_container["get_page"]["window_top_root"]["title"].text = window_title;
		bool re_pos = (bool)hash_param["re_pos"];
        
        // The list count comes from the chest list, and re_pos is passed through from the
        // controller: true on open and false after a refresh.
        m_get_matter_list_panel_inst.SetLayerMaxIdx(m_chest_list.Count, re_pos);
        m_get_matter_list_panel_inst.ConstrainToBounds();
        
		// The empty placeholder is hidden here only when there is at least one chest.
		if(m_chest_list.Count > 0)
		{
			m_ui_container["no_chest_root"].active = false;
		}
	}

	void UpdateGetPage()
	{
		if(!m_ui_container["get_page"].active)
		{
			CancelInvoke("UpdateGetPage");
			return;
		}
	}

	string GetTitleByChestType(int chest_type)
	{
		string title = string.Empty;
		switch(chest_type)
		{
			case (int)Enum_Chest.Normal_Chest:
			title = DocmData.GetLabel(32021);
			break;
			case (int)Enum_Chest.Advanced_Chest:
			title = DocmData.GetLabel(49131);
			break;
			case (int)Enum_Chest.Crystal_Chest:
			title = DocmData.GetLabel(49207);
			break;
			case (int)Enum_Chest.Boss_Chest:
			title = DocmData.GetLabel(49203);
			break;
			case (int)Enum_Chest.Pet_Chest:
			title = DocmData.GetLabel(49206);
			break;
		}
		return title;
	}

	public void view__d_matter_list_item(Hashtable hash_param)
	{
	}

	void SetMatterListItem(Transform trans, int index)
	{
		// The index must fall within the current chest list.
		Chest chest_item = m_chest_list[index];
		// This id prefix is what GetCtl's button handlers parse from the row's name.
		m_ui_container[trans].transform.name = Util.AddParam(chest_item.m_id) + "matter_list_item";
		m_ui_container[trans]["icon"].icon = chest_item.m_icon_name;
		m_ui_container[trans]["name_desc"].text = chest_item.m_name;
        m_ui_container[trans]["info_desc"].text = chest_item.m_desc;
		// Owned chests show the use state, and unowned ones show the buy state with the chest's
		// price.
		if(chest_item.m_own > 0)
		{
			m_ui_container[trans]["use_status"].active = true;
			m_ui_container[trans]["buy_status"].active = false;
		}
		else
		{
			m_ui_container[trans]["use_status"].active = false;
			m_ui_container[trans]["buy_status"].active = true;
			m_ui_container[trans]["buy_status"]["gem_num_desc"].text = Util.LongValueToCommaString(chest_item.m_price);
		}
		m_ui_container[trans]["own_desc"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(chest_item.m_own));
	}

	public void view_usel_chest_btn(Hashtable hash_param)
	{
	}

	public void view_buy_crystal_chest_btn(Hashtable hash_param)
	{
	}
}
