/*
 * Fills the market panel from the "market_brief" and "help_info" entries that the controller puts
 * in the map. view_init prepares the widgets and a vertical CameraView over the scroll area once;
 * view_open writes labels and buff icons and then refreshes that CameraView so scrolling fits the
 * new content. view_close plays the open tween in reverse, or simply deactivates the window when
 * there is no tween. The controller must run action_open first, because view_open casts map
 * entries that only it adds.
 */
using System.Collections;
using UnityEngine;

public class MarketView : BuildingBaseView
{

	private UIPlayTween play_tween;
	private CameraView m_camera_view;

	private Vector3 m_market_scroll_view_default_pos;
	private Vector3 m_market_scroll_view_bottom_right_default_pos;
    private LevelHelpInfo m_help_info;
	public override void view_init(Hashtable map)
	{
		base.view_init(map);
        m_ui_container.Prepare("restrans_item_lb", "tax_rate_item_lb",
                                "market_scroll_view"
                                );

		// play_tween may be null, and both view_open and view_close check for that before playing.
		play_tween = m_trans.GetComponent<UIPlayTween>();
        m_camera_view = new CameraView();
        
        // The scroll area is measured once here; view_open only calls UpdateView on it after
        // changing content.
        m_camera_view.Init(m_ui_container["market_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_market_scroll_view_default_pos = m_ui_container["market_scroll_view"].transform.localPosition;

        m_market_scroll_view_bottom_right_default_pos = m_ui_container["market_scroll_view"]["bottom_right"].transform.localPosition;
	}

	public override IEnumerator view_open(Hashtable map)
	{
		UiUtil.SetClickable(transform, true);
		Util.SetActive(m_trans, true);
		
		if (play_tween != null)
		{
			play_tween.Play(true);
		}

        m_help_info = (LevelHelpInfo)map["help_info"];
        // Asks this same plugin's controller to fill in its building info, using an empty map.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());

		MarketplaceBrief market_brief = (MarketplaceBrief)map["market_brief"];
  
        // Limits go through LongValueToCommaString, so a transport limit of 1500000 is shown with
        // comma grouping.
        m_ui_container["restrans_item_lb"].text = Util.LongValueToCommaString(market_brief.m_transport_limit);
        m_ui_container["tax_rate_item_lb"].text = DocmData.GetEscLabel(EscLabelType.Format4, market_brief.m_cur_tax_rate.ToString());

	    m_ui_container["request_capacity_lb"].text = Util.LongValueToCommaString(market_brief.m_request_capacity);

        m_ui_container["transport_queue_num"]["desc"].text = market_brief.m_transport_queue_num.ToString();
        DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
        // Uses the buff's configured name when buff 34 exists; otherwise it falls back to the enum
        // name of BUFF_TYPE.TROOP_LOAD, so the label is never empty.
        if (DocmData.TryBuffInfoById(34, ref buff_info))
        {
            m_ui_container["troop_load_num"]["item_lb"].text = buff_info.name;
        }
        else
        {
            m_ui_container["troop_load_num"]["item_lb"].text = BUFF_TYPE.TROOP_LOAD.ToString(); ;
        }
        m_ui_container["troop_load_num"]["desc"].text = DocmData.GetEscLabel(EscLabelType.Format4, market_brief.m_troop_load_percent.ToString());

        m_ui_container["resource_transportation_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 105);
        m_ui_container["tax_rate_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 83);
        m_ui_container["request_capacity"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 46);
        m_ui_container["transport_queue_num"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 48);
        m_ui_container["troop_load_num"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 34);
        // A troop load percent of 0 or less hides the whole troop_load_num row; a value of 5 keeps
        // it visible and shows "5" through the Format4 label.
        if (market_brief.m_troop_load_percent <= 0){
            m_ui_container["troop_load_num"].active = false;
        }
     
        // Runs last so the scroll view is sized to rows that were just filled or hidden.
        m_camera_view.UpdateView(true, false, true);
        yield return false;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		// SetClickable(false) returns the window's BoxCollider, and this code then turns that
		// collider back on explicitly.
		BoxCollider box_collider = UiUtil.SetClickable(transform, false);
        if (box_collider != null)
		{
            box_collider.enabled = true;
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

}//class
