/*
 * Drives a window with two mirrored pages, mail and battle reports. Each page has a scroll list of
 * reused rows filled through a callback, a bottom row that loads more when pulled, and an edit
 * mode with a checkbox per row and a select-all box. view_init must run first, because it builds
 * the tab groups and list helpers that every other method uses. The view handlers take their data
 * in Hashtables, and the lists arrive through the set-value and add-more handlers. Selection is
 * kept as id lists rather than rows, so it survives row reuse and loading more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 邮箱：邮件页和战报页
public class MailView : WindowBaseView {

	/// <summary>
	/// Optional open and close animation; every use checks it for null.
	/// </summary>
	private UIPlayTween m_play_tween = null;

	/// <summary>
	/// Holds the mail and report page roots; SetTab on it decides which page is current.
	/// </summary>
	private TabGroup m_page_tab_group = new TabGroup();
	/// <summary>
	/// Footer of the mail page in edit or normal mode; the report footer group below works the same
	/// way.
	/// </summary>
	private TabGroup m_mail_footer_tab_group = new TabGroup();
	private TabGroup m_report_footer_tab_group = new TabGroup();
	/// <summary>
	/// Switches the mail page between its list and its empty state, depending on whether any mail
	/// is loaded.
	/// </summary>
	private TabGroup m_have_mail_status_group = new TabGroup();
	private TabGroup m_have_report_status_group = new TabGroup();

	/// <summary>
	/// Set only by the set-value and add-more handlers. Rows are requested only after it is set,
	/// because the row callback reads it.
	/// </summary>
	private MainMailList m_mail_list;
	private MainReportList m_report_list;
	/// <summary>
	/// Scroll list helper that reuses row transforms and calls SetMailValue to fill each one.
	/// </summary>
	private InstantianObjList m_mail_item = new InstantianObjList();
	private InstantianObjList m_report_item = new InstantianObjList();
	/// <summary>
	/// Every row transform filled so far. It is never cleared, so edit mode changes reach all rows,
	/// shown or not.
	/// </summary>
	private List<Transform> m_mail_exist_list = new List<Transform>();
	private List<Transform> m_report_exist_list = new List<Transform>();
	/// <summary>
	/// Selected ids, not row indices, so a reused row shows its own mail's state.
	/// </summary>
	private List<long> m_has_select_mail_list = new List<long>();
	private List<long> m_has_select_report_list = new List<long>();
	private bool m_is_mail_edit = false;
	private bool m_is_report_edit = false;
	/// <summary>
	/// True when the select-all box is on; it is kept equal to whether every loaded mail is
	/// selected.
	/// </summary>
	private bool m_is_all_select = false;
	private bool m_is_all_report_select = false;
	/// <summary>
	/// Counts for the badges on the two page tabs, updated by either set-value handler.
	/// </summary>
	private int m_new_mail_num = 0;
	private int m_new_report_num = 0;

	/// <summary>
	/// Gathers the named nodes and registers the pages, footers and empty states with their tab
	/// groups. Then sets up both lists with a row callback, a load-more callback at the bottom, and
	/// a pair of drag and release callbacks. The same setup is done once per page, and the two must
	/// stay alike.
	/// </summary>
	public override void view_init(Hashtable map){
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(new string[]{ "mail_page", "report_page", "mail_tab_btn", "report_tab_btn",
			                                    "mail_list_panel", "mail_item_list", "report_list_panel", "report_item_list",
			                                    "mail_edit_tab", "mail_unedit_tab", "report_edit_tab", "report_unedit_tab" });
		m_page_tab_group.AddTab(m_ui_container["mail_page"].transform);
		m_page_tab_group.AddTab(m_ui_container["report_page"].transform);

		m_mail_footer_tab_group.AddTab(m_ui_container["mail_page"]["mail_edit_tab"].transform);
		m_mail_footer_tab_group.AddTab(m_ui_container["mail_page"]["mail_unedit_tab"].transform);
		m_report_footer_tab_group.AddTab(m_ui_container["report_page"]["report_edit_tab"].transform);
		m_report_footer_tab_group.AddTab(m_ui_container["report_page"]["report_unedit_tab"].transform);

		m_have_mail_status_group.AddTab(m_ui_container["mail_page"]["have_mail_status"].transform);
		m_have_mail_status_group.AddTab(m_ui_container["mail_page"]["no_mail_status"].transform);
		m_have_report_status_group.AddTab(m_ui_container["report_page"]["have_report_status"].transform);
		m_have_report_status_group.AddTab(m_ui_container["report_page"]["no_report_status"].transform);

		// 列表的第一个子节点是列表项模板，后面是拖动加载项
		Transform mail_sample = m_ui_container["mail_page"]["mail_item_list"]["mail_list_item"].transform;
		Transform mail_drag = m_ui_container["mail_page"]["mail_item_list"]["drag_item"].transform;
		Transform report_sample = m_ui_container["report_page"]["report_item_list"]["report_list_item"].transform;
		Transform report_drag = m_ui_container["report_page"]["report_item_list"]["drag_item"].transform;

		m_mail_item.Init(m_ui_container["mail_page"]["mail_list_panel"].transform, mail_sample.parent, null, 138f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		m_mail_item.SetDynamic(SetMailValue);
		m_mail_item.SetDragBottomCallback(AddMoreMailItem, 50);
		m_mail_item.SetDragReleaseBottom(MailDragStatus, MailReleaseStatus, 50);

		m_report_item.Init(m_ui_container["report_page"]["report_list_panel"].transform, report_sample.parent, null, 138f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		m_report_item.SetDynamic(SetReportValue);
		m_report_item.SetDragBottomCallback(AddMoreReportItem, 50);
		m_report_item.SetDragReleaseBottom(ReportDragStatus, ReportReleaseStatus, 50);
	}

	/// <summary>
	/// Resets edit mode on both pages, then opens a page by message: status 1 opens the report
	/// page, and any other value opens the mail page. map must carry an int status and a bool
	/// re_pos, or the casts throw. need_update is optional and is passed on only if present.
	/// </summary>
	public override IEnumerator view_open(Hashtable map){
		Util.SetActive(m_trans, true);
		if (m_play_tween != null) {
			m_play_tween.Play(true);
		}
		m_is_mail_edit = false;
		m_is_report_edit = false;

		int status = (int)map["status"];
		Hashtable param = new Hashtable();
		param.Add("re_pos", (bool)map["re_pos"]);
		if (map.ContainsKey("need_update")) {
			param.Add("need_update", (bool)map["need_update"]);
		}
		// Only the report page message carries the status.
		if (status == 1) {
			param.Add("status", status);
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), param);
		} else {
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), param);
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable map){
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		}
		yield break;
	}

	#region 邮件页

	/// <summary>
	/// Switching to the mail page always leaves edit mode and drops the selection, so nothing
	/// chosen carries across pages or visits.
	/// </summary>
	void view_mail_tab_btn(Hashtable map){
		m_is_mail_edit = false;
		m_is_all_select = false;
		m_has_select_mail_list.Clear();
		m_page_tab_group.SetTab(m_ui_container["mail_page"].transform);
		m_ui_container["mail_tab_btn"]["selected_bg"].active = true;
		m_ui_container["report_tab_btn"]["selected_bg"].active = false;
		m_mail_footer_tab_group.SetTab(m_ui_container["mail_page"]["mail_unedit_tab"].transform);
	}

	/// <summary>
	/// map must hold mail_list, new_mail_num, new_report_num and re_pos, or the casts throw. A null
	/// brief list counts as 0 mails and shows the empty state. The drag row gets the label
	/// MailDragStatus uses, and the list is sized to the loaded count with re_pos passed on.
	/// </summary>
	void view_set_mail_value(Hashtable map){
		m_mail_list = (MainMailList)map["mail_list"];
		m_new_mail_num = (int)map["new_mail_num"];
		m_new_report_num = (int)map["new_report_num"];
		bool re_pos = (bool)map["re_pos"];

		SetNewNum();
		SetMailFooter();

		int count = m_mail_list.m_mail_brief_list == null ? 0 : m_mail_list.m_mail_brief_list.Count;
		if (count == 0) {
			m_have_mail_status_group.SetTab(m_ui_container["mail_page"]["no_mail_status"].transform);
		} else {
			m_have_mail_status_group.SetTab(m_ui_container["mail_page"]["have_mail_status"].transform);
		}
		m_ui_container["mail_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
		m_mail_item.SetLayerMaxIdx(count, re_pos, false);
	}

	/// <summary>
	/// Requests the mail values again through the set-value path, with re_pos false.
	/// </summary>
	void view_refresh_mail_tab(Hashtable map){
		Hashtable param = new Hashtable();
		param.Add("re_pos", false);
		MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_mail_value"), param);
	}

	/// <summary>
	/// Writes the same total and unread texts to both footers, so entering or leaving edit mode
	/// needs no text update. The total comes from m_mail_sum, which can exceed the loaded count.
	/// </summary>
	void SetMailFooter(){
		string total = DocmData.GetEscLabel(46036, m_mail_list.m_mail_sum.ToString());
		string unread = DocmData.GetEscLabel(46023, m_mail_list.m_unread_num.ToString());
		m_ui_container["mail_page"]["mail_unedit_tab"]["total_message_desc"].text = total;
		m_ui_container["mail_page"]["mail_unedit_tab"]["new_message_desc"].text = unread;
		m_ui_container["mail_page"]["mail_edit_tab"]["edit_total_message_desc"].text = total;
		m_ui_container["mail_page"]["mail_edit_tab"]["edit_new_message_desc"].text = unread;
	}

	void SetNewNum(){
		SetTabNum(m_ui_container["mail_tab_btn"], m_new_mail_num);
		SetTabNum(m_ui_container["report_tab_btn"], m_new_report_num);
	}

	/// <summary>
	/// Shows a badge only for counts above 0, capped at 99+. Example: 150 shows 99+, 7 shows 7, and
	/// 0 hides the badge.
	/// </summary>
	void SetTabNum(UITransform tab, int num){
		if (num > 0) {
			tab["new_num_root"].active = true;
			tab["new_num_root"]["new_num_lb"].text = num > 99 ? "99+" : num.ToString();
		} else {
			tab["new_num_root"].active = false;
		}
	}

	/// <summary>
	/// Row fill callback. The drag row hides itself once the loaded mails reach m_mail_sum, so no
	/// more loading is offered. Other rows are recorded for edit updates, tagged in their name and
	/// filled from the mail at idx.
	/// </summary>
	void SetMailValue(Transform trans, int idx){
		if (trans.name.Equals("drag_item")) {
			if (m_mail_list.m_mail_brief_list.Count >= m_mail_list.m_mail_sum) {
				m_ui_container["mail_page"]["drag_item"].active = false;
			}
			return;
		}
		if (!m_mail_exist_list.Contains(trans)) {
			m_mail_exist_list.Add(trans);
		}

		MailBrief mb = m_mail_list.m_mail_brief_list[idx];
		// 点击时从节点名取出：序号、信件id、显示类型
		trans.name = Util.AddParam(idx) + Util.AddParam(mb.m_id) + Util.AddParam(mb.m_display_type) + trans.name;

		// A mail counts as unread if it has unread items or has not been read.
		bool unread = mb.m_unread_num > 0 || !mb.m_has_read;
		m_ui_container[trans]["bg_status"]["unread_bg"].active = unread;
		m_ui_container[trans]["bg_status"]["have_read_bg"].active = !unread;

		m_ui_container[trans]["title_lb"].text = mb.m_mail_title;
		// The translation is shown only if it is non-empty, the mail's language differs from the
		// user's, and translation is switched on in the config.
		if (mb.m_translate_content != null && mb.m_translate_content != string.Empty && mb.m_raw_language != UserData.GetLanguageId()
			&& ConfigUtil.GetBoolField(ConfigType.TRANSLATE)) {
			m_ui_container[trans]["content_lb"].text = mb.m_translate_content;
		} else {
			m_ui_container[trans]["content_lb"].text = mb.m_mail_content;
		}
		// The age is the game time minus the mail's time, cast to int before formatting.
		m_ui_container[trans]["date_lb"].text = Util.TimeToFormat((int)(TimerManager.GameTime() - mb.m_time));
		m_ui_container[trans]["mail_icon"].icon = mb.m_icon_name;

		// A single unread item is shown by the background alone; the number appears from 2 up.
		if (mb.m_unread_num > 1) {
			m_ui_container[trans]["unread_num_root"].active = true;
			m_ui_container[trans]["unread_num_root"]["unread_num_lb"].text = mb.m_unread_num.ToString();
		} else {
			m_ui_container[trans]["unread_num_root"].active = false;
		}
		m_ui_container[trans]["mail_reward_icon"].active = mb.m_has_reward;
		m_ui_container[trans]["star_icon"].active = mb.m_star;

		// Edit state is read from the id selection, so a reused row matches its mail.
		SetItemEditStatus(trans, m_is_mail_edit, m_has_select_mail_list.Contains(mb.m_id));
	}

	/// <summary>
	/// Enters edit mode with nothing selected, and unticks select-all and every known row.
	/// </summary>
	void view_mail_edit_btn(Hashtable map){
		m_is_mail_edit = true;
		m_is_all_select = false;
		m_has_select_mail_list.Clear();
		m_mail_footer_tab_group.SetTab(m_ui_container["mail_page"]["mail_edit_tab"].transform);
		SetAllSelect(m_ui_container["mail_page"], false);
		foreach (Transform trans in m_mail_exist_list) {
			SetItemEditStatus(trans, true, false);
		}
	}

	/// <summary>
	/// Leaves edit mode and clears the selection; rows drop their checkbox and move back.
	/// </summary>
	void view_mail_done_btn(Hashtable map){
		m_is_mail_edit = false;
		m_is_all_select = false;
		m_has_select_mail_list.Clear();
		m_mail_footer_tab_group.SetTab(m_ui_container["mail_page"]["mail_unedit_tab"].transform);
		foreach (Transform trans in m_mail_exist_list) {
			SetItemEditStatus(trans, false, false);
		}
	}

	/// <summary>
	/// Toggles select-all. When on, it selects every loaded mail rather than m_mail_sum; example:
	/// with 20 of 45 loaded, it selects 20 ids. Mails loaded later are added by
	/// view_add_more_mail_item while select-all stays on.
	/// </summary>
	IEnumerator view_all_select_click_under(Hashtable map){
		m_is_all_select = !m_is_all_select;
		m_has_select_mail_list.Clear();
		if (m_is_all_select) {
			foreach (MailBrief mb in m_mail_list.m_mail_brief_list) {
				m_has_select_mail_list.Add(mb.m_id);
			}
		}
		SetAllSelect(m_ui_container["mail_page"], m_is_all_select);
		foreach (Transform trans in m_mail_exist_list) {
			SetItemEditStatus(trans, true, m_is_all_select);
		}
		yield break;
	}

	IEnumerator view_mail_item_select_click_under(Hashtable map){
		// The row is four parents above the button, so this depends on the row prefab's depth.
		Transform item = ((Transform)map["button"]).parent.parent.parent.parent;
		long mail_id = (long)map["id"];
		if (m_has_select_mail_list.Contains(mail_id)) {
			m_has_select_mail_list.Remove(mail_id);
		} else {
			m_has_select_mail_list.Add(mail_id);
		}
		SetItemEditStatus(item, true, m_has_select_mail_list.Contains(mail_id));
		// Select-all turns on exactly when the selection count equals the loaded count; with 20
		// loaded, selecting the 20th turns it on.
		m_is_all_select = m_has_select_mail_list.Count == m_mail_list.m_mail_brief_list.Count;
		SetAllSelect(m_ui_container["mail_page"], m_is_all_select);
		yield break;
	}

	/// <summary>
	/// Applies the new mail list only when refresh_flag is true; otherwise nothing changes. In edit
	/// mode with select-all on, the new mails are selected too, so select-all stays true. The list
	/// is resized to the new count with re_pos false.
	/// </summary>
	void view_add_more_mail_item(Hashtable map){
		bool refresh_flag = (bool)map["refresh_flag"];
		if (refresh_flag) {
			m_mail_list = (MainMailList)map["mail_list"];
			if (m_is_mail_edit && m_is_all_select) {
				m_has_select_mail_list.Clear();
				foreach (MailBrief mb in m_mail_list.m_mail_brief_list) {
					m_has_select_mail_list.Add(mb.m_id);
				}
			}
			SetMailFooter();
			m_ui_container["mail_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
			m_mail_item.SetLayerMaxIdx(m_mail_list.m_mail_brief_list.Count, false, false);
		}
	}

	/// <summary>
	/// Static load-more callback given to the list; it touches no view state and only broadcasts
	/// the request.
	/// </summary>
	public static void AddMoreMailItem() {
		MsgManager.Broadcast(MsgHelper.Action("Mail", "action_add_more_mail_item"), new Hashtable());
	}

	/// <summary>
	/// Drag callback registered through SetDragReleaseBottom; MailReleaseStatus sets the other
	/// label on release.
	/// </summary>
	public void MailDragStatus() {
		m_ui_container["mail_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
	}

	public void MailReleaseStatus() {
		m_ui_container["mail_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38173);
	}

	#endregion

	#region 战报页

	/// <summary>
	/// Mirror of view_mail_tab_btn for the report page.
	/// </summary>
	void view_report_tab_btn(Hashtable map){
		m_is_report_edit = false;
		m_is_all_report_select = false;
		m_has_select_report_list.Clear();
		m_page_tab_group.SetTab(m_ui_container["report_page"].transform);
		m_ui_container["mail_tab_btn"]["selected_bg"].active = false;
		m_ui_container["report_tab_btn"]["selected_bg"].active = true;
		m_report_footer_tab_group.SetTab(m_ui_container["report_page"]["report_unedit_tab"].transform);
	}

	/// <summary>
	/// Mirror of view_set_mail_value; map must hold report_list, new_mail_num, new_report_num and
	/// re_pos.
	/// </summary>
	void view_set_report_value(Hashtable map){
		m_report_list = (MainReportList)map["report_list"];
		m_new_mail_num = (int)map["new_mail_num"];
		m_new_report_num = (int)map["new_report_num"];
		bool re_pos = (bool)map["re_pos"];

		SetNewNum();
		SetReportFooter();

		int count = m_report_list.m_report_brief_list == null ? 0 : m_report_list.m_report_brief_list.Count;
		if (count == 0) {
			m_have_report_status_group.SetTab(m_ui_container["report_page"]["no_report_status"].transform);
		} else {
			m_have_report_status_group.SetTab(m_ui_container["report_page"]["have_report_status"].transform);
		}
		m_ui_container["report_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
		m_report_item.SetLayerMaxIdx(count, re_pos, false);
	}

	/// <summary>
	/// Mirror of SetMailFooter; the total comes from m_sum.
	/// </summary>
	void SetReportFooter(){
		string total = DocmData.GetEscLabel(46036, m_report_list.m_sum.ToString());
		string unread = DocmData.GetEscLabel(46023, m_report_list.m_unread_num.ToString());
		m_ui_container["report_page"]["report_unedit_tab"]["total_message_desc"].text = total;
		m_ui_container["report_page"]["report_unedit_tab"]["new_message_desc"].text = unread;
		m_ui_container["report_page"]["report_edit_tab"]["edit_total_message_desc"].text = total;
		m_ui_container["report_page"]["report_edit_tab"]["edit_new_message_desc"].text = unread;
	}

	/// <summary>
	/// Like SetMailValue, but unread depends only on m_unread_num, there is no translation, and a
	/// result icon is shown only when one is named.
	/// </summary>
	void SetReportValue(Transform trans, int idx){
		if (trans.name.Equals("drag_item")) {
			if (m_report_list.m_report_brief_list.Count >= m_report_list.m_sum) {
				m_ui_container["report_page"]["drag_item"].active = false;
			}
			return;
		}
		if (!m_report_exist_list.Contains(trans)) {
			m_report_exist_list.Add(trans);
		}

		ReportBrief rb = m_report_list.m_report_brief_list[idx];
		// 点击时从节点名取出：序号、战报id、战报类型
		trans.name = Util.AddParam(idx) + Util.AddParam(rb.m_id) + Util.AddParam(rb.m_type) + trans.name;

		m_ui_container[trans]["bg_status"]["unread_bg"].active = rb.m_unread_num > 0;
		m_ui_container[trans]["bg_status"]["have_read_bg"].active = rb.m_unread_num <= 0;
		m_ui_container[trans]["title_lb"].text = rb.m_title;
		m_ui_container[trans]["content_lb"].text = rb.m_content;
		m_ui_container[trans]["date_lb"].text = Util.TimeToFormat((int)(TimerManager.GameTime() - rb.m_time));
		m_ui_container[trans]["report_icon"].icon = rb.m_icon_name;
		if (rb.m_result_icon != null && rb.m_result_icon != string.Empty) {
			m_ui_container[trans]["result_icon"].active = true;
			m_ui_container[trans]["result_icon"].icon = rb.m_result_icon;
		} else {
			m_ui_container[trans]["result_icon"].active = false;
		}
		if (rb.m_unread_num > 1) {
			m_ui_container[trans]["unread_num_root"].active = true;
			m_ui_container[trans]["unread_num_root"]["unread_num_lb"].text = rb.m_unread_num.ToString();
		} else {
			m_ui_container[trans]["unread_num_root"].active = false;
		}

		SetItemEditStatus(trans, m_is_report_edit, m_has_select_report_list.Contains(rb.m_id));
	}

	/// <summary>
	/// Mirror of view_mail_edit_btn for reports.
	/// </summary>
	void view_report_edit_btn(Hashtable map){
		m_is_report_edit = true;
		m_is_all_report_select = false;
		m_has_select_report_list.Clear();
		m_report_footer_tab_group.SetTab(m_ui_container["report_page"]["report_edit_tab"].transform);
		SetAllSelect(m_ui_container["report_page"], false);
		foreach (Transform trans in m_report_exist_list) {
			SetItemEditStatus(trans, true, false);
		}
	}

	/// <summary>
	/// Mirror of view_mail_done_btn for reports.
	/// </summary>
	void view_report_done_btn(Hashtable map){
		m_is_report_edit = false;
		m_is_all_report_select = false;
		m_has_select_report_list.Clear();
		m_report_footer_tab_group.SetTab(m_ui_container["report_page"]["report_unedit_tab"].transform);
		foreach (Transform trans in m_report_exist_list) {
			SetItemEditStatus(trans, false, false);
		}
	}

	/// <summary>
	/// Mirror of the mail select-all toggle; it also selects only loaded reports.
	/// </summary>
	IEnumerator view_all_report_select_click_under(Hashtable map){
		m_is_all_report_select = !m_is_all_report_select;
		m_has_select_report_list.Clear();
		if (m_is_all_report_select) {
			foreach (ReportBrief rb in m_report_list.m_report_brief_list) {
				m_has_select_report_list.Add(rb.m_id);
			}
		}
		SetAllSelect(m_ui_container["report_page"], m_is_all_report_select);
		foreach (Transform trans in m_report_exist_list) {
			SetItemEditStatus(trans, true, m_is_all_report_select);
		}
		yield break;
	}

	/// <summary>
	/// Mirror of the mail row toggle; it depends on the same four-parent depth.
	/// </summary>
	IEnumerator view_report_item_select_click_under(Hashtable map){
		Transform item = ((Transform)map["button"]).parent.parent.parent.parent;
		long report_id = (long)map["id"];
		if (m_has_select_report_list.Contains(report_id)) {
			m_has_select_report_list.Remove(report_id);
		} else {
			m_has_select_report_list.Add(report_id);
		}
		SetItemEditStatus(item, true, m_has_select_report_list.Contains(report_id));
		m_is_all_report_select = m_has_select_report_list.Count == m_report_list.m_report_brief_list.Count;
		SetAllSelect(m_ui_container["report_page"], m_is_all_report_select);
		yield break;
	}

	/// <summary>
	/// Mirror of view_add_more_mail_item for reports.
	/// </summary>
	void view_add_more_report_item(Hashtable map){
		bool refresh_flag = (bool)map["refresh_flag"];
		if (refresh_flag) {
			m_report_list = (MainReportList)map["report_list"];
			if (m_is_report_edit && m_is_all_report_select) {
				m_has_select_report_list.Clear();
				foreach (ReportBrief rb in m_report_list.m_report_brief_list) {
					m_has_select_report_list.Add(rb.m_id);
				}
			}
			SetReportFooter();
			m_ui_container["report_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
			m_report_item.SetLayerMaxIdx(m_report_list.m_report_brief_list.Count, false, false);
		}
	}

	/// <summary>
	/// Static load-more callback for reports; it only broadcasts the request.
	/// </summary>
	public static void AddMoreReportItem() {
		MsgManager.Broadcast(MsgHelper.Action("Mail", "action_add_more_report_item"), new Hashtable());
	}

	public void ReportDragStatus() {
		m_ui_container["report_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
	}

	public void ReportReleaseStatus() {
		m_ui_container["report_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38173);
	}

	#endregion

	// 编辑状态：勾选框出现，列表项右移
	void SetItemEditStatus(Transform trans, bool is_edit, bool is_select){
		// The checkbox backgrounds are set only in edit mode and left as they were otherwise. The
		// shift is 45 units on x, reset to zero when leaving edit mode.
		m_ui_container[trans]["edit_status"].active = is_edit;
		if (is_edit) {
			m_ui_container[trans]["choice_tab_selected_bg"].active = is_select;
			m_ui_container[trans]["choice_tab_unselect_bg"].active = !is_select;
			m_ui_container[trans]["item_move_root"].transform.localPosition = new Vector3(45f, 0f, 0f);
		} else {
			m_ui_container[trans]["item_move_root"].transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Shows one of the two select-all backgrounds of the given page.
	/// </summary>
	void SetAllSelect(UITransform page, bool is_all_select){
		page["choice_all_selected_bg"].active = is_all_select;
		page["choice_all_unselect_bg"].active = !is_all_select;
	}
}
