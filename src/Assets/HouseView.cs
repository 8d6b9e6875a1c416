/*
 * Drives a building panel that shows income, capacity and training-speed figures from a
 * HouseBrief. view_init must run first: it prepares the named UI entries, caches the open/close
 * tween, and binds a vertical CameraView to the scroll view. view_open and view_close show and
 * hide the panel, using the tween when one exists. view_refresh fills every label and icon from
 * the "house_brief" entry of the map it receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class HouseView : BuildingBaseView
{
	UIPlayTween		play_tween;

	CameraView m_camera_view = null;

	Vector3 m_house_scroll_view_default_pos;

	Vector3 m_house_scroll_view_bottom_right_default_pos;

	public HouseView()
	{
	}
	//加载完UI后的回调函数
	public override void view_init(Hashtable map) 
	{
		base.view_init(map);    
		m_ui_container.Prepare(
			"income_item_lb",
			"overall_item_lb",
			"city_item_lb",
			"population_item_lb",
            "avail_population_lb",
            "city_population_lb",
			"house_scroll_view");

        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_camera_view = new CameraView();
        // The camera view scrolls the house scroll view vertically, and view_open depends on it
        // being created here.
        m_camera_view.Init(m_ui_container["house_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        // The scroll view and its bottom_right child positions are captured after the camera view
        // is initialised.
        m_house_scroll_view_default_pos = m_ui_container["house_scroll_view"].transform.localPosition;

        m_house_scroll_view_bottom_right_default_pos = m_ui_container["house_scroll_view"]["bottom_right"].transform.localPosition;

    }

	public override IEnumerator view_open(Hashtable map)
	{
		UiUtil.SetClickable(transform, true);
		Util.SetActive(m_trans, true);

        if (play_tween != null)
        {
            play_tween.Play(true);
        }

        // The camera view is refreshed after activation so it works on the visible scroll content.
        m_camera_view.UpdateView(true, false, true);

        yield return false;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		// Clicks are turned off on the panel, but the collider that SetClickable returns is
		// switched back on.
		BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}

        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            // With no tween there is nothing to animate the panel out, so it is hidden at once.
            m_ui_container[m_trans].active = false;
        }
        yield return false;

    }

    void view_refresh(Hashtable map) 
	{

        // The current plugin is asked to set the building info before this panel's own fields are
        // filled.
        MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_set_building_info"), new Hashtable());

        // The map must hold a HouseBrief under "house_brief"; the cast fails on any other type.
        HouseBrief house_brief = (HouseBrief)map["house_brief"];

        // Bonus figures get comma separators and are then wrapped in label template 4. Training
        // speeds below use template 2.
        m_ui_container["income_item_lb"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(house_brief.m_self_bouns));
        m_ui_container["overall_item_lb"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(house_brief.m_total_bouns));
		m_ui_container["city_item_lb"].text = Util.LongValueToCommaString(house_brief.m_total_capacity);
		m_ui_container["self_train_speed_item_lb"].text = DocmData.GetEscLabel(2, house_brief.m_self_train_speed.ToString());
		m_ui_container["total_train_speed_item_lb"].text = DocmData.GetEscLabel(2,house_brief.m_total_train_speed.ToString());


		m_ui_container["income_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 86);
		m_ui_container["overall_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 10);
		m_ui_container["city_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 11);
		m_ui_container["self_train_speed_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 39);
		m_ui_container["total_train_speed_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 12);


		// The troop attack row, and the shadow on the total training speed row, are shown only for
		// a positive value. Zero or less hides both.
		if (house_brief.m_cur_troop_attack > 0) {
			m_ui_container["total_train_speed_item"]["shadow_trans"].active = true;
			m_ui_container["troop_attack_item"].active = true;
			DocmBaseData.BuffInfo buffData = new DocmBaseData.BuffInfo();
			if (DocmData.TryBuffInfoById(41, ref buffData))
			{
				m_ui_container["troop_attack_item"]["item_lb"].text = buffData.name;
			}
			else
			{
				// If buff 41 is not found, the row shows the id as its text.
				m_ui_container["troop_attack_item"]["item_lb"].text = 41.ToString();
			}
			m_ui_container["troop_attack_item"]["text_box"]["desc"].text = DocmData.GetEscLabel(2, house_brief.m_cur_troop_attack.ToString());
			m_ui_container["troop_attack_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 41);
		}
		else
		{
			m_ui_container["troop_attack_item"].active = false;
			m_ui_container["total_train_speed_item"]["shadow_trans"].active = false;
		}

	}
}
