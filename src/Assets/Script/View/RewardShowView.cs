/*
 * Renders the reward popup. view_open plays the open tween and switches a three-page tab group to
 * the equipment, material or reward-list page according to "action_type". The equipment and
 * reward-list pages store their list in a field and then call SetLayerMaxIdx with its count. The
 * InstantianObjList callbacks SetEquipBuffItemValue and SetItemValue then fill each row by index
 * from those fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardShowView : WindowBaseView 
{
	UIPlayTween m_play_tween;
	bool show_combine_btn;
	bool enable_combine_btn;
	TabGroup m_page_tab_grp = new TabGroup();
	InstantianObjList m_show_reward_instant_lsit = new InstantianObjList();
	List<Reward> m_reward_list = new List<Reward>();
	InstantianObjList m_equip_buff_list_panel_inst = new InstantianObjList();
	List<EquipBuffBrief> m_equip_buff_list = new List<EquipBuffBrief>();

	public override void view_init(Hashtable map)
	{
		m_ui_container.Prepare("equip_info", "animation_root", "equip_buff_list_panel", "equip_buff_list_root", "own_num_lb", "get_material_quality", "show_reward_page");
		// The tween plays on this view's own object, forward on open and in reverse on close.
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		// Pages are registered here so that SetTab can later switch between them by name.
		m_page_tab_grp.AddTab(m_ui_container["show_matter_page"].transform);
		m_page_tab_grp.AddTab(m_ui_container["show_equip_page"].transform);
		m_page_tab_grp.AddTab(m_ui_container["show_reward_page"].transform);
		// Rows of the reward list are filled on demand through SetItemValue; the buff list below
		// uses SetEquipBuffItemValue.
		m_show_reward_instant_lsit.Init(m_ui_container["show_reward_page"]["general_list_panel"].transform, m_ui_container["general_list_root"].transform, null, 80f);
		m_show_reward_instant_lsit.SetDynamic(SetItemValue);

		m_equip_buff_list_panel_inst.Init(m_ui_container["equip_buff_list_panel"].transform, m_ui_container["equip_buff_list_root"].transform, null, 0f);
		m_equip_buff_list_panel_inst.SetDynamic(SetEquipBuffItemValue);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		m_ui_container[m_trans].active = true;
 		m_play_tween.Play(true);
		REWARD_SHOW_TYPE action_type = (REWARD_SHOW_TYPE)(int)hash_param["action_type"];
		switch(action_type)
		{
			case REWARD_SHOW_TYPE.ONE_EQUIP:
			{
				SetShowEquipPage(hash_param);
			}
			break;

			case REWARD_SHOW_TYPE.ONE_MATERIAL:
			{
				SetShowMatterPage(hash_param);
			}
			break;

			case REWARD_SHOW_TYPE.OPEN_CHEST:
			{
				SetShowEquipPage(hash_param);
			}
			break;

			// Any other show type falls back to the reward-list page, which needs "reward_brief"
			// in the parameters.
			default:
				SetShowRewardpage(hash_param);
				break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// Without a tween the window is simply hidden.
		if(m_play_tween != null)
			m_play_tween.Play(false);
		else
			m_ui_container[m_trans].active = false;
		yield break;
	}

	void SetShowEquipPage(Hashtable hash_param)
	{
		m_page_tab_grp.SetTab("show_equip_page");

		// When action_type is 15 the page title is set to label 26030; otherwise the title keeps
		// its current text.
		if((int)hash_param["action_type"] == 15)
		{
			m_ui_container["show_equip_page"]["back_ground_root"]["window_title_desc"].text = BaseLocalize.GetLabel("26030");
		}
		
		SvrEquipment equip = (SvrEquipment)hash_param["svr_equip"];
		m_ui_container["show_equip_page"]["equip_info_root"]["equip_icon"].icon = equip.m_ge.m_baisc.m_icon_name;
		m_ui_container["show_equip_page"]["equip_info_root"]["quality_icon"].icon = equip.m_baisc.m_quality_icon;
		m_ui_container["show_equip_page"]["equip_info_root"]["name_desc"].text = equip.m_baisc.m_name;
		m_ui_container["show_equip_page"]["equip_info_root"]["info_desc"].text = equip.m_baisc.m_desc;
	
		m_ui_container["show_equip_page"]["equip_qaulity_root"]["quality_desc"].text = DocmData.GetEscLabel(49228, EquipmentModel.GetEquipmentQualityName(equip.m_level));

		// The buff list is stored before SetLayerMaxIdx so that SetEquipBuffItemValue can index
		// into it.
		m_equip_buff_list = equip.m_buff_list;
		m_equip_buff_list_panel_inst.SetLayerMaxIdx(m_equip_buff_list.Count);
	}

	void SetEquipBuffItemValue(Transform tran, int index)
	{
		tran.localScale = Vector3.one;
		EquipBuffBrief ebb = m_equip_buff_list[index];
		m_ui_container[tran]["name_desc"].text = ebb.m_name;
		m_ui_container[tran]["num_desc"].text = DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_min_num);
	}
	
	void SetShowMatterPage(Hashtable hash_param)
	{
		m_page_tab_grp.SetTab("show_matter_page");
		int get_type = 0;
		// get_type stays 0 when the key is absent, so the page shows the matter-type title.
		if(hash_param.ContainsKey("get_type"))
		{
			get_type = (int)hash_param["get_type"];
		}
		Matter matter = (Matter)hash_param["mat_brief"];
		if(get_type == (int)REWARD_GET_TYPE.FORGE)
		{
			m_ui_container["show_matter_page"]["matter_title_desc"].text = DocmData.GetLabel(49343);
		}
		else
		{	
		m_ui_container["show_matter_page"]["matter_title_desc"].text = GetMatterTypeName(matter);
		}
		m_ui_container["show_matter_page"]["matter_info"]["icon"].icon = matter.m_icon_name;
		m_ui_container["show_matter_page"]["matter_info"]["quality_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, matter.m_level);
		// GetEscLabel takes its arguments as one string joined with "&", here the level, name and
		// count.
		m_ui_container["show_matter_page"]["name_desc"].text = DocmData.GetEscLabel(49194, matter.m_level + "&" + matter.m_name + "&" + matter.m_num);
		m_ui_container["show_matter_page"]["desc"].text = matter.m_desc;
		// Re-enabled on every open, because an earlier open of this page may have hidden it for
		// matter types 3 or 4.
		m_ui_container["show_matter_page"]["matter_info"]["quality_icon"].active = true;

		if(matter.m_matter_type == 3 || matter.m_matter_type == 4)
		{
			//不需要显示等级
			m_ui_container["show_matter_page"]["matter_info"]["quality_icon"].active = false;
		}

	}

	string GetMatterTypeName(Matter mat)
	{
		string type_name = string.Empty;
		// Matter types 0 to 4 each map to a label; any other type gives an empty title.
		switch(mat.m_matter_type)
		{
			case 0:
				type_name = DocmData.GetLabel(49202);
				break;
			case 3:
				type_name = DocmData.GetLabel(49200);
				break;
			case 2:
				type_name = DocmData.GetLabel(49199);
				break;
			case 1:
				type_name = DocmData.GetLabel(49198);
				break;
			case 4:
				type_name = DocmData.GetLabel(49201);
				break;
			default:
				type_name = string.Empty;
				break;
		}
		
		return type_name;
	}

	void SetShowRewardpage(Hashtable hash_param)
	{
		m_page_tab_grp.SetTab("show_reward_page");

		RewardShowBrief rsb = (RewardShowBrief)hash_param["reward_brief"];
		// Assigned before SetLayerMaxIdx, because SetItemValue reads rows from this list.
		m_reward_list = rsb.m_reward_list;

		if(rsb.m_get_type == (int)REWARD_GET_TYPE.FORGE)
		{
			m_ui_container["show_reward_page"]["title_desc"].text = DocmData.GetLabel(49287);
			m_ui_container["show_reward_page"]["content_desc"].text = DocmData.GetLabel(49288);
		}
		else
		{
			m_ui_container["show_reward_page"]["title_desc"].text = DocmData.GetLabel(49240);
			Chest chest = rsb.m_chest;
			// With more than one chest the text includes the count and the chest name; otherwise
			// it includes only the name.
			if(rsb.m_chest_num > 1)
			{
				//%1X%2
				m_ui_container["show_reward_page"]["content_desc"].text = DocmData.GetEscLabel(49239, rsb.m_chest_num + "&" + chest.m_name);
			}
			else
			{
				//恭喜打开了“%1”，获得如下物品
				m_ui_container["show_reward_page"]["content_desc"].text = DocmData.GetEscLabel(49289, chest.m_name);
			}
		}

		m_show_reward_instant_lsit.SetLayerMaxIdx(m_reward_list.Count);
	}
	
	
	void SetItemValue(Transform tran, int index)
	{
		Reward reward = m_reward_list[index];
		m_ui_container[tran]["reward_icon"].reward = reward;
		// The level and name are joined with "&" for GetEscLabel; the count is passed alone to
		// label 48.
		m_ui_container[tran]["name_desc"].text = DocmData.GetEscLabel(43, reward.m_level + "&" + reward.m_name);
		m_ui_container[tran]["num_desc"].text = DocmData.GetEscLabel(48, reward.m_num.ToString());
	}
}
