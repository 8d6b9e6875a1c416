/*
 * Renders the total troop window from the controller's "troop_brief_list". view_init prepares the
 * widgets, inserts a troop list item prefab under the scroll view, and sets up a vertical camera
 * scroll view and the item list. On open, one list item is created per troop and the list is
 * sorted. Each item is then filled by index before the scroll view is refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TotalTroopView : WindowBaseView {
	private UIPlayTween m_play_tween = null;
	private ObjInstantian m_troop_list = new ObjInstantian();
	private CameraView m_troop_camera_view = new CameraView();

	public override void view_init (Hashtable map) {
		base.view_init (map);
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		m_ui_container.Prepare (new string[] { "total_troop_page", "have_troop_scroll_view", "troops_tab_root", "total_troops_item_title_root", "total_troops_item_list_root"});
		DynamicLoadNode ();
		m_troop_camera_view.Init (m_ui_container ["have_troop_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_troop_list.Init (m_ui_container ["total_troops_item_list_root"].transform,340.0f,250f,3,false);
	}

	public void DynamicLoadNode() {
		// Loads the item prefab and removes its BoxCollider so it takes no clicks. It then parents
		// the item under troops_content_list_item.
		GameObject obj = ResourceManager.LoadInstantiate(m_item_path + "troop_list_item");
		BoxCollider col = obj.GetComponent<BoxCollider> ();
		if (col != null) {
			DestroyObject(col);
		}
		UiUtil.SetParent(obj, m_ui_container["troops_tab_root"]["have_troop_scroll_view"]["troops_content_list_item"].transform);
	}

	public override IEnumerator view_open (Hashtable map) {
		Util.SetActive(m_trans, true);
		m_play_tween.Play(true);
		SetTotalTroopPageDetail (map);
		yield break;
	}

	public override IEnumerator view_close (Hashtable map) {		
		if(m_play_tween != null) {
			m_play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		
		yield break;
	}

	public void SetTotalTroopPageDetail (Hashtable map) {
		List<TroopSize> troop_list = (List<TroopSize>)map ["troop_brief_list"];
		// Shows the troops tab when the list has entries and the empty-state tab when it does not.
		if(troop_list.Count > 0) {
			m_ui_container ["have_troop_status"].SetTab();
		}
		else {
			m_ui_container ["do_not_have_troop_status"].SetTab();
		}
		List<Transform> list = new List<Transform> ();
		// Items are created before sorting and filled by index afterwards, so the order shown
		// follows SortTroop. The sort works in place on the list stored in the map.
		m_troop_list.Instantiate (troop_list.Count, ref list, true);
		DataUtil.SortTroop (ref troop_list);
		for (int i = 0; i < troop_list.Count; i++) {
			SetTotalTroopItemDetail (list [i], troop_list [i]);
		}

		m_troop_camera_view.UpdateView (true, false);
	}

	private void SetTotalTroopItemDetail (Transform cur_trans, TroopSize troop_brief) {
		m_ui_container [cur_trans] ["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 63);
		m_ui_container [cur_trans] ["troop_icon"].icon = troop_brief.m_icon_name;	
		m_ui_container [cur_trans] ["item_own_lb"].text = Util.LongValueToCommaString (troop_brief.m_num);
		m_ui_container [cur_trans] ["troop_name_desc"].text = troop_brief.m_name;	
		// Category and tier come from TrainModel, looked up by the entry's id, not from the
		// TroopSize entry.
		TroopBrief new_troop_brief = TrainModel.GetTroopBriefSimpleById (troop_brief.m_id);
		UiUtil.SetTroopType (m_ui_container [cur_trans]["troop_type_icon"], new_troop_brief.m_category, new_troop_brief.m_tier, m_ui_container [cur_trans]["gem_root"].transform);
	}
}
