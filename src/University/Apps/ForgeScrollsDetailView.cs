/*
 * Shows one scroll brief in detail: base info, six quality buttons, a buff list and requirement
 * rows, with the bottom widget placed under the requirements. The brief is kept in
 * m_scrolls_equip_brief so a later quality click can swap m_equip_buff_list and refresh. The buff
 * list is recycled, and SetBuffItem reads m_equip_buff_list by row index, so that list must be
 * replaced before SetLayerMaxIdx runs. Quality indices are 1-based against m_buff_list and index
 * forge_chance_list directly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class ForgeScrollsDetailView : WindowBaseView
{

	private static string[] needAddWidgetObj = new string[]
	{
		"equip_base_root",
		"close_btn",
		"pop_window_down_root",
		"add_exp_bg",
		"equip_buff_panel",
		"equip_buff_root",
		"center_root"
	};

	private UIPlayTween m_play_tween = null;
	/// <summary>
	/// Kept between open and quality clicks; an open without "srolls_brief" reuses the previous
	/// brief, and with none ever set SetBaseInfoRoot throws.
	/// </summary>
	private ScrollsEquipBrief m_scrolls_equip_brief;

	/// <summary>
	/// Starts with no item callback; SetDynamic then attaches SetBuffItem for rows made on demand.
	/// </summary>
	private InstantianObjList m_buff_inst = new InstantianObjList();
	/// <summary>
	/// Row index reads straight into this list, and it is replaced whole whenever the quality
	/// changes.
	/// </summary>
	private List<EquipBuffBrief> m_equip_buff_list = new List<EquipBuffBrief>();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

		m_buff_inst.Init(m_ui_container["equip_buff_panel"].transform,
		                 m_ui_container["equip_buff_root"].transform,
		                 null ,
		                 0f, 0f,
		                 1, InstantianObjList.ScrollDirection.Vertical, false);
		m_buff_inst.SetDynamic(SetBuffItem);
	}

	public override IEnumerator view_open( Hashtable hash_param )
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);

		if(hash_param.Contains("srolls_brief"))
		{
			m_scrolls_equip_brief = (ScrollsEquipBrief)hash_param["srolls_brief"];
		}
		string image_name = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,32);
		IconCtrl.LoadIcon(m_ui_container["center_root"]["add_exp_bg"]["bg_under"].transform, image_name, false);
		SetBaseInfoRoot(m_scrolls_equip_brief);

		yield break;
	}

	public override IEnumerator view_close( Hashtable hash_param )
	{
		var coll = UiUtil.SetClickable(transform, false);
		if( coll != null )
			coll.enabled = true;
		
		if( m_play_tween != null )
			m_play_tween.Play( false );
		else
			m_ui_container[m_trans].active = false;
		
		CancelInvoke();
		yield break;
	}

	#region ACTION view_close_btn:关闭按钮法按钮动作
	public void view_close_btn(Hashtable hash_param)
	{

	}
	#endregion

	/// <summary>
	/// Selects the quality at m_max_chance_index and shows that quality's buffs: an index of 4
	/// reads m_buff_list[3]. The buff title uses a quality name only when requirements are met.
	/// </summary>
	private void SetBaseInfoRoot(ScrollsEquipBrief scrolls_equip_brief)
	{
		Transform equip_base_root = m_ui_container["srolls_equip_detail_root"]["equip_base_root"].transform;
		SetEquipBaseRoot(equip_base_root, scrolls_equip_brief.m_sb, scrolls_equip_brief.m_ge);

		Transform equip_quality_root = m_ui_container["equip_quality_root"].transform;
		SetEquipQualityRoot(equip_quality_root, scrolls_equip_brief.m_max_chance_index, scrolls_equip_brief.m_forge_chance_list);

		m_equip_buff_list = scrolls_equip_brief.m_ge.m_buff_list[scrolls_equip_brief.m_max_chance_index -1];
		Transform equip_buff_root = m_ui_container["equip_buff_root"].transform;
		int great_quality_index = scrolls_equip_brief.m_ge.m_is_meeted == false ? 0 : scrolls_equip_brief.m_max_chance_index;
		// m_equip_buff_list is assigned just above because SetEquipBuffRoot and its row callback
		// read that field.
		SetEquipBuffRoot(great_quality_index);

		Transform require_root = m_ui_container["srolls_equip_detail_root"]["equip_require_root"].transform;
		SetNormalRequireRoot(m_ui_container[require_root]["item_list_root"].transform, scrolls_equip_brief.m_ge.m_require_list, scrolls_equip_brief.m_mat_list);

		Transform bottom_pos_widget_root = m_ui_container["srolls_equip_detail_root"]["bottom_pos_widget"].transform;
		// Runs after the requirement rows are built, so the bottom widget sits below their final
		// extent.
		UiUtil.SetWidgetUpDown(require_root, bottom_pos_widget_root, 20f, false);
	}

	private void SetBuffItem(Transform trans,int index)
	{
		EquipBuffBrief buff_brief = m_equip_buff_list[index];
		m_ui_container[trans]["name_desc"].text = buff_brief.m_name;
		m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(buff_brief.m_id, buff_brief.m_type, buff_brief.m_min_num);
	}

	#region ACTION view__d_equip_item_quality_btn:装备品质按钮
	public void view__d_equip_item_quality_btn(Hashtable hash_param)
	{
		// Holds the integer the controller parsed from the button name; for example 2 reads
		// m_buff_list[1] and highlights button 2.
		int select_quality_index = (int)hash_param["select_quality_index"];

		m_equip_buff_list = m_scrolls_equip_brief.m_ge.m_buff_list[select_quality_index - 1];
		SetEquipBuffRoot(select_quality_index);

		Transform equip_quality_root = m_ui_container["equip_quality_root"].transform;
		// Passing false keeps the existing widths and positions and only refreshes the labels and
		// the highlight.
		SetEquipQualityRoot(equip_quality_root, select_quality_index, m_scrolls_equip_brief.m_forge_chance_list, false);
	}
	#endregion

	private void SetEquipBaseRoot(Transform equip_base_root, ScrollsBrief sb, GameEquipment ge)
	{
		m_ui_container[equip_base_root]["equip_icon"].icon = sb.m_icon_name;
		m_ui_container[equip_base_root]["equip_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG,21);
		m_ui_container[equip_base_root]["name_desc"].text = sb.m_name;

		DocmBaseData.EquipmentParts epr = new DocmBaseData.EquipmentParts();
		if (DocmData.TryEquipmentPartsById(ge.m_pos, ref epr))
		{
			m_ui_container[equip_base_root]["part_desc"].text = epr.name;
		}
		else
		{
			m_ui_container[equip_base_root]["part_desc"].text = "parts name : " + ge.m_pos + " not exist";
		}

		m_ui_container[equip_base_root]["lv_desc"].text = DocmData.GetEscLabel(14,ge.m_forge_level.ToString());
	}

	/// <summary>
	/// Buttons 1 to 6 read forge_chance_list[i] and size_list[i], so both lists need at least seven
	/// entries. Every background is hidden first, and then only the selected button's selected
	/// background is shown; an index outside 1..6 highlights none.
	/// </summary>
	private void SetEquipQualityRoot(Transform quality_root,int select_quality_index, List<float> forge_chance_list , bool set_size = true)
	{
		List<int> size_list = EquipmentModel.GetQualityBgSize(forge_chance_list , 665);
		UITransform trans_tf = null ;
		for (int i =1; i <= 6; i ++)
		{
			Transform quality_btn = m_ui_container[quality_root][i.AddParam() + "equip_item_quality_btn"].transform;
			m_ui_container[quality_btn]["desc"].text = DocmData.GetEscLabel(5,forge_chance_list[i].ToString());
		
			bool select = (i == select_quality_index) ? true : false;

			if (select == true)
			{
				trans_tf = m_ui_container[quality_btn]["tab_selected_bg"];
			}

			m_ui_container[quality_btn]["tab_selected_bg"].active = false;
			m_ui_container[quality_btn]["tab_unselect_bg"].active = false;
			
			if(set_size)
			{
				m_ui_container[quality_btn]["tab_selected_bg"].tex_size = new Vector2(size_list[i] + 12, 50f);
				m_ui_container[quality_btn].tex_size = new Vector2(size_list[i], 38f);
				
				m_ui_container[quality_btn].boxcollider.size = new Vector3 (size_list[i] , 50f, 0f);
				if (i == 1)
				{
					// The first button is centred from a 90-wide baseline using integer division:
					// width 110 gives x = 69 + 10 = 79.
					m_ui_container[quality_btn].transform.localPosition = new Vector3 ( 69f + (size_list[i] - 90) / 2 , 0, 0);
				}
				else
				{
					// Each later button sits 3 units to the right of the previous one, so they
					// must be laid out in ascending order.
					UiUtil.SetWidgetLeftRight(m_ui_container[quality_root][(i-1).AddParam() + "equip_item_quality_btn"].transform, m_ui_container[quality_btn].transform, 3f, true);
				}
			}
		}

		if(trans_tf != null)
		{
			trans_tf.active = true;
		}

	}

	/// <summary>
	/// Sets the recycled list to one row per buff, then titles it with label 49354 or, when
	/// max_quality_idx is above 0, that quality's name.
	/// </summary>
	private void SetEquipBuffRoot(int max_quality_idx)
	{
		m_buff_inst.SetLayerMaxIdx(m_equip_buff_list.Count, true, false);

		m_ui_container["buff_title_item"]["num_lb"].text = DocmData.GetLabel(49354);
		if (max_quality_idx > 0)
		{
			m_ui_container["buff_title_item"]["num_lb"].text = EquipmentModel.GetEquipmentQualityName(max_quality_idx);
		}
	}

	/// <summary>
	/// Builds one row per requirement and names each with its type and id. Money costs show the
	/// amount with thousands separators and other requirements show their name. Met rows use brown
	/// and own_status, unmet rows use red and lack_status, and guide_status is always hidden.
	/// </summary>
	private void SetNormalRequireRoot(Transform require_root , List< Requirement> require_list, List<Matter> mat_list)
	{
		ObjInstantian object_inst = new ObjInstantian();
		
		object_inst = new ObjInstantian();
		
		object_inst.Init(m_ui_container[require_root].transform, 61f, 0f, 1, false);
		
		List<Transform> require_item_list = new List<Transform>();
		object_inst.Instantiate(require_list.Count, ref require_item_list, true);
		
		// A cursor into mat_list that only COST_MATTER requirements advance, so [money, matter,
		// matter] use mat_list[0] and [1]. Unmet matter still advances it but hides the status,
		// and the quality icon shows only for a met matter whose id is not -1.
		int mat_id = 0;
		for (int i = 0; i < require_list.Count; ++i)
		{
			require_item_list[i].localScale = Vector3.one;
			
			Transform require_item = require_item_list[i];
			Requirement requirement = require_list[i];
			
			require_item.name = requirement.m_type.AddParam() + requirement.m_id.AddParam() + "require_item";
			m_ui_container[require_item]["icon"].icon = requirement.m_icon_name;
			m_ui_container[require_item]["icon"].limit_tex_size = 46;
			
			if (requirement.m_type == (int)LearnCond.COST_MONEY)
			{
				m_ui_container[require_item]["name_desc"].text = requirement.m_require.LongValueToCommaString();
			}
			else
			{
				m_ui_container[require_item]["name_desc"].text = requirement.m_name;
			}
			
			if (requirement.m_meeted == true)
			{
				m_ui_container[require_item]["name_desc"].labelStyle = LabelStyle.Brown24N;
				m_ui_container[require_item]["own_status"].active = true;
				m_ui_container[require_item]["lack_status"].active = false;
				m_ui_container[require_item]["guide_status"].active = false;
			}
			else
			{
				m_ui_container[require_item]["name_desc"].labelStyle = LabelStyle.Red24N;
				m_ui_container[require_item]["own_status"].active = false;
				m_ui_container[require_item]["lack_status"].active = true;
				m_ui_container[require_item]["guide_status"].active = false;
			}
			
			if (requirement.m_type == (int)LearnCond.COST_MATTER && mat_id < mat_list.Count)
			{
				Matter? matter = null;
				if (requirement.m_meeted == true)
					matter = mat_list[mat_id];
				if (matter != null && matter.Value.m_id != -1)
				{
					m_ui_container[require_item]["matter_status"]["quality_icon"].icon = mat_list[mat_id].m_quality_icon;
				}
				else
					m_ui_container[require_item]["matter_status"].active = false;
				mat_id ++;
			}
			else
			{
				m_ui_container[require_item]["matter_status"].active = false;
			}
			
			// Rows at even index (0, 2, …) show line_bg.
			if ((i & 1) == 0)
			{
				m_ui_container[require_item]["line_bg"].active = true;
			}
			else
			{
				m_ui_container[require_item]["line_bg"].active = false;
			}
		}
		
		// Fits bg_kuang to the built rows with 4 padding.
		UiUtil.SetBackgroundHeight(m_ui_container[require_root].transform, m_ui_container["equip_require_root"]["bg_kuang"].transform, 4);
	}
	
	private void SetRequireItem(Transform trans, int index)
	{
		m_ui_container[trans]["icon"].icon = string.Empty;
		m_ui_container[trans]["name_desc"].text = "name_desc";
		m_ui_container[trans]["guide_btn"]["desc"].text = "desc";
		m_ui_container[trans]["matter_status"]["quality_icon"].icon = string.Empty;
	}
	
	#region ACTION view_guide_btn:引导按钮点击动作
	public void view_guide_btn(Hashtable hash_param)
	{
	}
	#endregion 
}
