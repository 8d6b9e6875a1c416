/*
 * Shows the protected amount of each resource from the WareHouseBrief the controller placed in the
 * parameters, with fixed buff icons, inside a vertically scrolling area. Opening makes the window
 * clickable, plays the tween forward and asks the controller to set the building info. Closing
 * re-enables the returned collider and plays the tween backward, or simply deactivates the window
 * when there is no tween.
 */
using System;
using System.Collections;
using UnityEngine;

public class WareHouseView : BuildingBaseView {
    private UIPlayTween play_tween;
    private CameraView m_camera_view;

	override public void view_init(Hashtable map)
	{
		base.view_init(map);

		m_ui_container.Prepare(new string[] {"grain_item_lb", "wood_item_lb", "stone_item_lb", "mineral_item_lb",
		"gold_item_lb", "warehouse_scroll_view"});

        play_tween = m_trans.GetComponent<UIPlayTween>();
        
        m_camera_view = new CameraView();
        // CameraView scrolls warehouse_scroll_view vertically, and UpdateView is called again on
        // every open.
        m_camera_view.Init(m_ui_container["warehouse_scroll_view"].transform,CameraView.ScrollDirection.Vertical);
	}

	override public IEnumerator view_open(Hashtable map)
	{
        UiUtil.SetClickable(transform, true);

        Util.SetActive(m_trans, true);
        if (play_tween != null) {
            play_tween.Play(true);
        }

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
        // The cast needs the "warehouse_brief" key that WareHouseCtl.action_open adds before
        // rendering.
        WareHouseBrief warehouse_brief = (WareHouseBrief)map["warehouse_brief"];
        m_ui_container["grain_item_desc"].text = Util.LongValueToCommaString(warehouse_brief.m_food_protect);
        m_ui_container["wood_item_desc"].text = Util.LongValueToCommaString(warehouse_brief.m_wood_protect);
        m_ui_container["stone_item_desc"].text = Util.LongValueToCommaString(warehouse_brief.m_stone_protect);
        m_ui_container["mineral_item_desc"].text = Util.LongValueToCommaString(warehouse_brief.m_ore_protect);
        // The gold amount is written only when it is positive. Otherwise the whole gold_item row
        // is hidden.
        if (warehouse_brief.m_gold_protect > 0) {
            m_ui_container["gold_item_desc"].text = Util.LongValueToCommaString(warehouse_brief.m_gold_protect);
        } else {
            m_ui_container["gold_item"].active = false;
        }

        //預設
        m_ui_container["grain_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 67);
        m_ui_container["wood_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 68);
        m_ui_container["stone_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 69);
        m_ui_container["mineral_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 70);
        m_ui_container["gold_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 99);
        
        m_camera_view.UpdateView(true, false, true);


        yield return false;
	}

	override public IEnumerator view_close(Hashtable map)
	{
        // SetClickable returns a collider, which is enabled again here if one was returned.
        var max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }

        if (play_tween != null) {
            play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
		yield return false;
	}
}
