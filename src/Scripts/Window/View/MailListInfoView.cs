/*
 * Shows a scrollable list of mails that can be toggled into an edit mode for picking mails one at
 * a time or all at once. view_init builds a recycling scroll list whose per-row callback,
 * SetMailValue, fills each visible row from the loaded mail page. view_open, view_mail_readed_btn
 * and view_add_more_mail_item replace that page and tell the list its new row count. Dragging past
 * the bottom sends a request for more mails, which comes back through view_add_more_mail_item.
 * Edit mode and the selected mail ids are kept in fields that SetMailValue reads each time a row
 * is redrawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailListInfoView : WindowBaseView {

	private UIPlayTween m_play_tween = null;

	private TabGroup mail_undeit_status_tab_group = new TabGroup();
	private TabGroup have_mail_status_group = new TabGroup();
	private TabGroup select_all_click_status_group = new TabGroup();
	private TabGroup mail_footer_tab_group = new TabGroup();
	private TabGroup mail_unread_status_tab_group = new TabGroup();
	private TabGroup m_mail_content_status_tab_group = new TabGroup();

	private MainMailList m_mail_list;
	/// <summary>
	/// Recycling scroll list: it only has transforms for the rows on screen and rebinds them
	/// through SetMailValue as the user scrolls.
	/// </summary>
	private InstantianObjList m_mail_item = new InstantianObjList();
	/// <summary>
	/// The page most recently passed in; m_mail_detail_list points at its list of mails, so both
	/// must be replaced together.
	/// </summary>
	private DetailMailList m_detail_mail_list;
	private List<MailDetail> m_mail_detail_list;
	/// <summary>
	/// Ids of the selected mails, which can include mails whose rows are not on screen; a redrawn
	/// row checks this list to set its checkbox.
	/// </summary>
	private List<long> m_has_select_mail_list = new List<long>();
	private bool is_all_select = false;
	private bool m_translate_turn_on = false;
	private CameraView m_camera_view = null;
	/// <summary>
	/// Each distinct row transform the list has handed to SetMailValue, so edit and select-all
	/// changes can reach rows that already exist without a redraw.
	/// </summary>
	private List<Transform> m_last_exist_list = new List<Transform>();
	/// <summary>
	/// True between the edit and done buttons; it decides the row offset and checkbox state that
	/// SetMailValue applies.
	/// </summary>
	private bool is_in_edit = false;

	/// <summary>
	/// Runs once to look up the named UI children and build the tab groups; each group shows one of
	/// its child transforms at a time.
	/// </summary>
	public override void view_init(Hashtable map){
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(new string[]{ "mail_list_page", "mail_page_tab_root",
			                                    "have_mail_status", "no_mail_status",
			                                    "mail_list_panel", "mail_item_list", "mail_list_item",
			                                    "item_edit_mail_status_root", "edit_mail_status", "", "not_edit_status",
			                                    "item_move_root", "unread_status_root", "no_unread_status", "have_unread_status", "have_no_num_status",
			                                    "mail_tab_root", "mail_edit_tab", "mail_unedit_tab",});
		mail_unread_status_tab_group.AddTab(m_ui_container["mail_list_page"]["no_unread_status"].transform);
		mail_unread_status_tab_group.AddTab(m_ui_container["mail_list_page"]["have_unread_status"].transform);

		have_mail_status_group.AddTab(m_ui_container["mail_list_page"]["have_mail_status"].transform);
		have_mail_status_group.AddTab(m_ui_container["mail_list_page"]["no_mail_status"].transform);

		select_all_click_status_group.AddTab(m_ui_container["mail_list_page"]["choice_all_unselect_bg"].transform);
		select_all_click_status_group.AddTab(m_ui_container["mail_list_page"]["choice_all_selected_bg"].transform);

		mail_footer_tab_group.AddTab(m_ui_container["mail_list_page"]["mail_edit_tab"].transform);
		mail_footer_tab_group.AddTab(m_ui_container["mail_list_page"]["mail_unedit_tab"].transform);

		// Each row is 138 units tall, laid out in one vertical column.
		m_mail_item.Init(m_ui_container["mail_list_page"]["mail_list_panel"].transform, m_ui_container["mail_list_page"]["mail_item_list"].transform, null, 138f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		m_mail_item.SetDynamic(SetMailValue);
		// Dragging 50 units past the bottom calls AddMoreMailItem, which asks for the next page of
		// mails.
		m_mail_item.SetDragBottomCallback(AddMoreMailItem, 50);
		// While dragging past the same threshold the hint label changes; MailReleaseStatus sets
		// the release text and MailDragStatus sets it back.
		m_mail_item.SetDragReleaseBottom(MailDragStatus, MailReleaseStatus, 50);
	}

	/// <summary>
	/// Resets edit mode and selection on every open, then fills the header and footer from the page
	/// in the map. The keys "mail_type", "detail_mail_list" and "re_pos" must be present, because
	/// the casts throw on null.
	/// </summary>
	public override IEnumerator view_open(Hashtable map){
		is_in_edit = false;
		Util.SetActive(m_trans, true);
		m_play_tween.Play(true);
		m_translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
		m_has_select_mail_list.Clear();
		is_all_select = false;

		int display_type = (int)map["mail_type"];
		m_detail_mail_list = (DetailMailList)map["detail_mail_list"];
		bool re_pos = (bool)map["re_pos"];

		m_mail_detail_list = m_detail_mail_list.m_mail_detail_list;
		int total_mail_count = m_detail_mail_list.m_mail_sum;
		int new_mail_count = m_detail_mail_list.m_unread_num;

		// m_mail_sum is the server's total, not the number loaded, so the empty-list page appears
		// only when no mail exists at all.
		if (total_mail_count == 0) {
			have_mail_status_group.SetTab(m_ui_container["mail_list_page"]["no_mail_status"].transform);
		} else {
			have_mail_status_group.SetTab(m_ui_container["mail_list_page"]["have_mail_status"].transform);
		}

		mail_footer_tab_group.SetTab(m_ui_container["mail_unedit_tab"].transform);

		// Display type 1 uses label 46042 on the write button and every other type uses 46024.
		if (display_type == 1) {
			m_ui_container["mail_list_page"]["write_btn"]["lb"].text = DocmData.GetLabel(46042);
		} else {
			m_ui_container["mail_list_page"]["write_btn"]["lb"].text = DocmData.GetLabel(46024);
		}

        m_ui_container["mail_list_page"]["mail_unedit_tab"]["total_message_desc"].text = DocmData.GetEscLabel(46036, total_mail_count.ToString());
        m_ui_container["mail_list_page"]["mail_unedit_tab"]["new_message_desc"].text = DocmData.GetEscLabel(46023, new_mail_count.ToString());

        m_ui_container["mail_list_page"]["mail_edit_tab"]["edit_total_message_desc"].text = DocmData.GetEscLabel(46036, total_mail_count.ToString());
        m_ui_container["mail_list_page"]["mail_edit_tab"]["edit_new_message_desc"].text = DocmData.GetEscLabel(46023, new_mail_count.ToString());

        m_ui_container["mail_list_page"]["mail_page_title"].text = m_detail_mail_list.m_title_name;

		m_ui_container["mail_list_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);

		// Sets the row count to the number of loaded mails; re_pos is passed through to the list
		// to say whether it should reposition.
		m_mail_item.SetLayerMaxIdx(m_mail_detail_list.Count, re_pos, false);
		yield break;
	}

	/// <summary>
	/// Only plays the tween backwards; the state of edit mode and the selection is left for the
	/// next view_open to reset.
	/// </summary>
	public override IEnumerator  view_close(Hashtable map){
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		}
		yield break;
	}

	/// <summary>
	/// Called by the scroll list for each row it binds, with idx indexing into the loaded mail
	/// list.
	/// </summary>
	void SetMailValue(Transform trans, int idx){
		// The drag hint row is not a mail, so no data is bound to it. It is hidden once every mail
		// on the server is loaded, e.g. 40 loaded of an m_mail_sum of 40.
		if(trans.name.Equals("drag_item")) {
			if (m_detail_mail_list.m_mail_detail_list.Count == m_detail_mail_list.m_mail_sum) {
				m_ui_container["mail_list_page"]["drag_item"].active = false;
			}
			return;
		}

		// Rows are recycled, so the same transform comes back with new indexes; Contains keeps
		// each transform in the list just once.
		if (!m_last_exist_list.Contains(trans)) {
			m_last_exist_list.Add(trans);
		}

		MailDetail md = m_detail_mail_list.m_mail_detail_list[idx];
		
		// The row index and mail id are put in front of the row's name.
		trans.name = Util.AddParam(idx) + Util.AddParam(md.m_id) + trans.name;
        // The age of the mail in seconds of game time, cast to int, is what gets formatted for the
        // date label.
        m_ui_container[trans]["date_lb"].text = Util.TimeToFormat((int)(TimerManager.GameTime() - md.m_time));
		
		SetMailContentStatu(trans, md);
		
		if (md.m_has_read) {
			m_ui_container[trans]["bg_status"]["unread_bg"].active = false;
			m_ui_container[trans]["bg_status"]["have_read_bg"].active = true;
            // The background depth is idx minus 10000, e.g. -10000 for row 0 and -9997 for row 3,
            // so lower rows draw above higher ones.
            m_ui_container[trans]["bg_status"]["have_read_bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
		} else {
			m_ui_container[trans]["bg_status"]["unread_bg"].active = true;
			m_ui_container[trans]["bg_status"]["have_read_bg"].active = false;
            m_ui_container[trans]["bg_status"]["unread_bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
		}

		// In edit mode the checkbox follows the selected ids, so a row scrolled back into view
		// keeps its tick; outside edit mode the whole checkbox area is hidden.
		if (is_in_edit) {
			if (m_has_select_mail_list.Contains(md.m_id)) {
				m_ui_container[trans]["choice_tab_unselect_bg"].active = false;
				m_ui_container[trans]["choice_tab_selected_bg"].active = true;
			} else {
				m_ui_container[trans]["choice_tab_selected_bg"].active = false;
				m_ui_container[trans]["choice_tab_unselect_bg"].active = true;
			}
		} else {
			m_ui_container[trans]["edit_mail_status"].active = false;
		}
	}

	/// <summary>
	/// Picks between the alliance invite layout and the normal layout, fills it in, and applies the
	/// edit offset to whichever one is active.
	/// </summary>
	void SetMailContentStatu(Transform trans,MailDetail md){
		// Display type 9 uses the invite layout with the alliance star level and icon; every other
		// type uses the normal layout.
		if (md.m_display_type == 9) {
			m_ui_container[trans]["normal_mail_status"].active = false;
			m_ui_container[trans]["invite_mail_status"].active = true;
			
			Transform invite_trans = m_ui_container[trans]["invite_mail_status"].transform;
			
			SetAllianceInviteMail(invite_trans, md);
			AllianceModel.SetAllianceStar(m_ui_container[invite_trans]["alliance_level_root"].transform, md.m_alliance_info.m_al_star);
			m_ui_container[invite_trans]["mail_content_type_icon"].icon = md.m_alliance_info.m_icon_name;
			
			SetMailItemEditStatus(invite_trans, md);
		} else {
			m_ui_container[trans]["normal_mail_status"].active = true;
			m_ui_container[trans]["invite_mail_status"].active = false;
			
			Transform normal_trans = m_ui_container[trans]["normal_mail_status"].transform;
			
			SetMailUnreadStatus(normal_trans, md);
			UITransform icon_trans = null;

			// Display types 5, 8 and 11 put their icon in the event slot and all others use the
			// other slot; the unused slot is hidden so that only one shows.
			if (md.m_display_type == 5 || md.m_display_type == 8 || md.m_display_type == 11) {
				icon_trans = m_ui_container[normal_trans]["mail_event_status_icon"]; // 事件图标
				icon_trans.active = true;
				m_ui_container[normal_trans]["mail_other_status_icon"].active = false;
			} else {
				icon_trans = m_ui_container[normal_trans]["mail_other_status_icon"]; // 其他图标
				icon_trans.active = true;
				m_ui_container[normal_trans]["mail_event_status_icon"].active = false;
			}
			icon_trans.icon = md.m_icon_name;

			// The reward marker shows only while a reward exists and has not been collected.
			bool has_reward = md.m_has_reward;
			bool has_reward_flag = (!md.m_has_collect_reward);
			if (has_reward && has_reward_flag) {
				m_ui_container[normal_trans]["mail_reward_icon"].active = true;
				m_ui_container[normal_trans]["mail_reward_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 60);
			} else {
				m_ui_container[normal_trans]["mail_reward_icon"].active = false;
			}
			
			SetMailItemEditStatus(normal_trans, md);
		}
	}

	/// <summary>
	/// The read and unread sub-layouts have the same labels, and only the active one is filled in.
	/// </summary>
	void SetMailUnreadStatus(Transform trans, MailDetail mail_detail){
		if (mail_detail.m_has_read) {
			m_ui_container[trans]["no_unread_status"].active = true;
			m_ui_container[trans]["have_unread_status"].active = false;
			m_ui_container[trans]["no_unread_status"]["title_lb"].text = mail_detail.m_from;
			// Display type 1 previews the body text and all other types preview the title.
			if (mail_detail.m_display_type == 1) {
				// The translated text is shown only when translation is on, a translation exists,
				// the mail is from someone other than the current user, and its source language
				// differs from the user's language.
				if (m_translate_turn_on && 
				    mail_detail.m_translate_content != string.Empty && 
				    mail_detail.m_translate_content != string.Empty && 
				    mail_detail.m_player_id.m_sender_id != UserData.GetUserId() && 
				    mail_detail.m_raw_language != UserData.GetLanguageId()) {
					
					m_ui_container[trans]["no_unread_status"]["content_lb"].text = mail_detail.m_translate_content;
					
				} else {
					m_ui_container[trans]["no_unread_status"]["content_lb"].text = mail_detail.m_content;
				}
			} else {
				m_ui_container[trans]["no_unread_status"]["content_lb"].text = mail_detail.m_title;
			}
		} else {
			m_ui_container[trans]["no_unread_status"].active = false;
			m_ui_container[trans]["have_unread_status"].active = true;
			m_ui_container[trans]["have_unread_status"]["title_lb"].text = mail_detail.m_from;
			if (mail_detail.m_display_type == 1) {
				if (m_translate_turn_on && 
				    mail_detail.m_translate_content != string.Empty && 
				    mail_detail.m_translate_content != string.Empty && 
				    mail_detail.m_player_id.m_sender_id != UserData.GetUserId() && 
				    mail_detail.m_raw_language != UserData.GetLanguageId()) {
					
					m_ui_container[trans]["have_unread_status"]["content_lb"].text = mail_detail.m_translate_content;
				} else {
					m_ui_container[trans]["have_unread_status"]["content_lb"].text = mail_detail.m_content;
				}
			} else {
				m_ui_container[trans]["have_unread_status"]["content_lb"].text = mail_detail.m_title;
			}
		}
	}

	/// <summary>
	/// Puts the row straight into place with no animation, because freshly bound rows should not
	/// replay the slide done by the edit and done buttons.
	/// </summary>
	void SetMailItemEditStatus(Transform trans, MailDetail md){
		if (is_in_edit) {
			m_ui_container[trans]["item_move_root"].transform.localPosition = new Vector3(45f, 0f, 0f);
		} else {
			// A TweenPosition left running from an edit toggle would keep moving the row toward
			// its target, so it is stopped before the position is reset.
			TweenPosition tween = m_ui_container[trans]["item_move_root"].transform.GetComponent<TweenPosition>();
			if (tween != null) {
				m_ui_container[trans]["item_move_root"].transform.GetComponent<TweenPosition>().enabled = false;
			}
			m_ui_container[trans]["item_move_root"].transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}
	
	/// <summary>
	/// Fills in the invite layout: the read or unread labels, the gift points, and the invalid
	/// marker shown when the invite is no longer available.
	/// </summary>
	void SetAllianceInviteMail(Transform trans, MailDetail md){
		m_ui_container[trans]["mail_reward_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 60);
		if (md.m_has_read) {
			m_ui_container[trans]["no_unread_status"].active = true;
			m_ui_container[trans]["have_unread_status"].active = false;
			m_ui_container[trans]["no_unread_status"]["title_lb"].text = md.m_from;
			m_ui_container[trans]["no_unread_status"]["gift_lb"].text = DocmData.GetEscLabel(14, md.m_alliance_info.m_gift_point.ToString());
		} else {
			m_ui_container[trans]["no_unread_status"].active = false;
			m_ui_container[trans]["have_unread_status"].active = true;
			m_ui_container[trans]["have_unread_status"]["title_lb"].text = md.m_from;
			m_ui_container[trans]["have_unread_status"]["gift_lb"].text = DocmData.GetEscLabel(14, md.m_alliance_info.m_gift_point.ToString());
		}

		if (md.m_is_available) {
			m_ui_container[trans]["invalid_lb"].active = false;
		} else {
			m_ui_container[trans]["invalid_lb"].active = true;
		}
	}

	/// <summary>
	/// Enters edit mode with nothing selected, and slides each existing row 45 units right over 0.5
	/// seconds to make room for the checkbox.
	/// </summary>
	void view_mail_edit_btn(Hashtable map){
		is_in_edit = true;
		is_all_select = false;
		m_has_select_mail_list.Clear();
		mail_footer_tab_group.SetTab(m_ui_container["mail_list_page"]["mail_edit_tab"].transform);
		m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = false;
		m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = true;
		// Only rows already bound are animated here; rows bound later take the 45 offset straight
		// from SetMailItemEditStatus.
		for (int i = 0; i < m_last_exist_list.Count; i++) {
			Transform trans = m_last_exist_list[i];
			m_ui_container[trans]["edit_mail_status"].active = true;
			m_ui_container[trans]["choice_tab_selected_bg"].active = false;
			if(m_ui_container[trans]["normal_mail_status"].active) {
				TweenPosition.Begin(m_ui_container[trans]["normal_mail_status"]["item_move_root"].transform.gameObject, 0.5f, new Vector3(45f, 0f, 0f));
			} else if (m_ui_container[trans]["invite_mail_status"].active) {
				TweenPosition.Begin(m_ui_container[trans]["invite_mail_status"]["item_move_root"].transform.gameObject, 0.5f, new Vector3(45f, 0f, 0f));
			}
		}
	}

	/// <summary>
	/// Leaves edit mode, clears the selection, hides both select-all images and slides the existing
	/// rows back to zero.
	/// </summary>
	void view_mail_done_btn(Hashtable map){
		is_in_edit = false;
		is_all_select = false;
		m_has_select_mail_list.Clear();
		mail_footer_tab_group.SetTab(m_ui_container["mail_list_page"]["mail_unedit_tab"].transform);
		m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = false;
		m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = false;
		for (int i = 0; i < m_last_exist_list.Count; i++) {
			Transform trans = m_last_exist_list[i];
			m_ui_container[trans]["edit_mail_status"].active = false;
			if(m_ui_container[trans]["normal_mail_status"].active) {
				TweenPosition.Begin(m_ui_container[trans]["normal_mail_status"]["item_move_root"].transform.gameObject, 0.5f, Vector3.zero);
			} else if (m_ui_container[trans]["invite_mail_status"].active) {
				TweenPosition.Begin(m_ui_container[trans]["invite_mail_status"]["item_move_root"].transform.gameObject, 0.5f, Vector3.zero);
			}
		}
	}

    /// <summary>
    /// Refreshes the counts, title and row count from the new page after mails are marked read;
    /// edit mode and the selection are not touched.
    /// </summary>
    void view_mail_readed_btn(Hashtable hash_param) {
        m_detail_mail_list = (DetailMailList)hash_param["detail_mail_list"];
        bool re_pos = (bool)hash_param["re_pos"];

        m_mail_detail_list = m_detail_mail_list.m_mail_detail_list;
        int total_mail_count = m_detail_mail_list.m_mail_sum;
        int new_mail_count = m_detail_mail_list.m_unread_num;

        mail_footer_tab_group.SetTab(m_ui_container["mail_unedit_tab"].transform);

        m_ui_container["mail_list_page"]["mail_unedit_tab"]["total_message_desc"].text = DocmData.GetEscLabel(46036, total_mail_count.ToString());
        m_ui_container["mail_list_page"]["mail_unedit_tab"]["new_message_desc"].text = DocmData.GetEscLabel(46023, new_mail_count.ToString());

        m_ui_container["mail_list_page"]["mail_edit_tab"]["edit_total_message_desc"].text = DocmData.GetEscLabel(46036, total_mail_count.ToString());
        m_ui_container["mail_list_page"]["mail_edit_tab"]["edit_new_message_desc"].text = DocmData.GetEscLabel(46023, new_mail_count.ToString());

        m_ui_container["mail_list_page"]["mail_page_title"].text = m_detail_mail_list.m_title_name;

        m_ui_container["mail_list_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);

        m_mail_item.SetLayerMaxIdx(m_mail_detail_list.Count, re_pos, false);
    }

	/// <summary>
	/// Toggles one mail's selection, then sets select-all on only when every loaded mail is
	/// selected.
	/// </summary>
	public IEnumerator view_mail_item_select_click_under(Hashtable hash_param){
		Transform btn_tran = (Transform)hash_param["button"];
		// Walks four parents up from the clicked button to reach the row root, so the row prefab
		// must keep that nesting depth.
		btn_tran = btn_tran.parent.parent.parent.parent;
		long mail_id = (long)hash_param["id"];
		if (m_has_select_mail_list.Contains(mail_id)) {
			m_has_select_mail_list.Remove(mail_id);
			m_ui_container[btn_tran]["choice_tab_selected_bg"].active = false;
			m_ui_container[btn_tran]["choice_tab_unselect_bg"].active = true;
		} else {
			m_has_select_mail_list.Add(mail_id);
			m_ui_container[btn_tran]["choice_tab_selected_bg"].active = true;
			m_ui_container[btn_tran]["choice_tab_unselect_bg"].active = false;
		}

		// The toggle keeps the ids unique, so the counts can be compared: 20 loaded mails with 20
		// selected turns select-all on, and 19 turns it off.
		if (m_has_select_mail_list.Count == m_mail_detail_list.Count) {
			is_all_select = true;
			m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = true;
			m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = false;
		} else {
			is_all_select = false;
			m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = false;
			m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = true;
		}
		yield break;
	}

	/// <summary>
	/// Toggles between selecting every loaded mail and selecting none, and updates the checkboxes
	/// on the rows that already exist.
	/// </summary>
	IEnumerator view_all_select_click_under(Hashtable hash_param){
		if (is_all_select) {
			is_all_select = false;
			m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = false;
			m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = true;
			m_has_select_mail_list.Clear();
			foreach (Transform trans in m_last_exist_list) {
				m_ui_container[trans]["choice_tab_selected_bg"].active = false;
				m_ui_container[trans]["choice_tab_unselect_bg"].active = true;
			}
		} else {
			is_all_select = true;
			m_ui_container["mail_list_page"]["choice_all_selected_bg"].active = true;
			m_ui_container["mail_list_page"]["choice_all_unselect_bg"].active = false;
			m_has_select_mail_list.Clear();
			// Ids come from the whole loaded list, not only the visible rows, so rows bound later
			// show as selected too.
			foreach (MailDetail md in m_mail_detail_list) {
				m_has_select_mail_list.Add(md.m_id);
			}
			foreach (Transform trans in m_last_exist_list) {
				m_ui_container[trans]["choice_tab_selected_bg"].active = true;
				m_ui_container[trans]["choice_tab_unselect_bg"].active = false;
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Static, so the scroll list can call it with no instance; it sends an empty request to the
	/// MailListInfo controller, which answers through view_add_more_mail_item.
	/// </summary>
	public static void AddMoreMailItem() {
		MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_add_more_mail_item"), new Hashtable());
	}
	
	public void MailDragStatus() {
		m_ui_container["mail_list_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
	}

	public void MailReleaseStatus() {
		m_ui_container["mail_list_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38173);
	}

	/// <summary>
	/// Takes the larger page that comes back from a load-more request; nothing changes when
	/// refresh_flag is false.
	/// </summary>
	void view_add_more_mail_item(Hashtable map){
		bool refresh_flag = (bool)map["refresh_flag"];
		if (refresh_flag) {
			m_detail_mail_list = (DetailMailList)map["detail_mail_list"];
			m_mail_detail_list = m_detail_mail_list.m_mail_detail_list;
			
			// When select-all is on during edit, the new mails are added to the selection so the
			// select-all tick stays correct.
			if (is_in_edit && is_all_select) {
				List<MailDetail> m_after_refresh_detail_list = m_detail_mail_list.m_mail_detail_list;
				m_has_select_mail_list.Clear();
				foreach (MailDetail md in m_after_refresh_detail_list) {
					m_has_select_mail_list.Add(md.m_id);
				}
			}
			
			m_ui_container["mail_list_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
			// re_pos is false so that the scroll position stays where the user dragged.
			m_mail_item.SetLayerMaxIdx(m_mail_detail_list.Count, false, false);
		}
	}
}
