/*
 * Shows the hotel's speed bonuses inside a vertically scrolling view driven by CameraView, which
 * view_init sets up once. On open it makes the window clickable and visible, plays the tween, and
 * asks the current plugin to set the building info. It then fills the rows from the HotelBrief
 * that HotelCtl put in the table. The march speed row always shows, while the reinforce speed row
 * and the march row's shadow show only when the reinforce rate is positive. The scroll view is
 * refreshed last so it fits whichever rows are visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotelView : BuildingBaseView
{
    private UIPlayTween play_tween = null;

	private CameraView m_camera_view								= null;
	/// <summary>
	/// Local positions of the scroll view and its bottom_right child as laid out, captured once in
	/// view_init.
	/// </summary>
	private Vector3 m_hotel_scroll_view_default_pos					= Vector3.zero;
	private Vector3 m_hotel_scroll_view_bottom_right_default_pos	= Vector3.zero;

	public HotelView()
		: base()
    {
    }

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
		m_ui_container.Prepare();

        play_tween = m_trans.GetComponent<UIPlayTween>();

		m_camera_view = new CameraView();
		m_camera_view.Init(m_ui_container["hotel_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_hotel_scroll_view_default_pos = m_ui_container["hotel_scroll_view"].transform.localPosition;
		m_hotel_scroll_view_bottom_right_default_pos = m_ui_container["hotel_scroll_view"]["bottom_right"].transform.localPosition;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        UiUtil.SetClickable(transform, true);

        Util.SetActive(m_trans, true);

        if (play_tween != null)
        {
            play_tween.Play(true);
        }
		
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());

		// map must carry "hotel_brief" from HotelCtl.action_open; a missing entry leaves this
		// null.
		HotelBrief hotel_brief = (HotelBrief)map["hotel_brief"];
		m_ui_container["march_speed_rate"]["desc"].text = DocmData.GetEscLabel(2, hotel_brief.m_march_speed_rate.ToString());
		m_ui_container["march_speed_rate"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 185);
		if (hotel_brief.m_reinforce_speed_rate <= 0)
		{
			m_ui_container["reinforce_speed_rate"].active = false;
			m_ui_container["march_speed_rate"]["shadow_trans"].active = false;
		}
		else
		{
			DocmBaseData.BuffInfo buff_info;
			buff_info = new DocmBaseData.BuffInfo();
			// The buff name is looked up by id 66, and that id itself is shown when the lookup
			// fails. The same id picks the row's icon below.
			if (DocmData.TryBuffInfoById(66, ref buff_info))
			{
				m_ui_container["reinforce_speed_rate"]["item_lb"].text = buff_info.name;
			}
			else
			{
				m_ui_container["reinforce_speed_rate"]["item_lb"].text = 66.ToString();
			}
			m_ui_container["reinforce_speed_rate"]["desc"].text = DocmData.GetEscLabel(2, hotel_brief.m_reinforce_speed_rate.ToString());
			m_ui_container["reinforce_speed_rate"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 66);
			m_ui_container["reinforce_speed_rate"].active = true;
			m_ui_container["march_speed_rate"]["shadow_trans"].active = true;
		}

		// Called after the rows are toggled, because their visibility changes the content the
		// scroll view must fit.
		m_camera_view.UpdateView(true);
		yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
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
			m_ui_container[m_trans].active = false;
		}
		yield return false;
    }
}
