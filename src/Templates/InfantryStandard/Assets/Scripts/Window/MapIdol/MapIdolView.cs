/*
 * Renders the idol detail window in two steps chosen by request_step. Step 0 shows an empty page
 * with only the title. Step 1 fills the detail page and picks a tab by broadcasting back to the
 * MapIdol controller, which answers with a tab render. For timed statuses the header shows a
 * countdown, refreshed every second through InvokeRepeating. When it reaches zero the controller
 * is asked to refresh, which reruns SetInfo and the current tab. m_map_idol_biref and
 * m_map_idol_rank_list carry the current data between these render passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapIdolView : WindowBaseView {
	UIPlayTween m_play_tween;
	
	TabGroup m_idol_tab_page = new TabGroup();
	ButtonGroup m_idol_btn_group = new ButtonGroup();
	TabGroup m_idol_tab_group = new TabGroup();

	/// <summary>
	/// These names are registered with the container at init so later lookups by name resolve;
	/// every name a render pass looks up must be reachable through it.
	/// </summary>
	static string[] needAddWidgetObj = 
	{ 
	"mapldol_page", 
	"empty_page",
	"idol_btn_group",
	"idol_tab_group",
	"boost_tab_status",
	"rank_tab_status",
	"time_status_root",
	"base_info_root",
	"rank_status_root",
	"split_status_root",
	"boost_info_list_panel",
	"buff_tab_group",
	"boost_info_root",
	"self_status_root",
	"unactive_tab_status",
	"other_status_root",
	};
	
	public override void view_init(Hashtable hash_param) {
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		// The detail page and the empty page are tabs of one group.
		m_idol_tab_page.AddTab(m_ui_container["mapldol_page"].transform);
		m_idol_tab_page.AddTab(m_ui_container["empty_page"].transform);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		// The two tab buttons and their status roots form parallel groups: boost and rank, in the
		// same order.
		m_idol_btn_group.AddButtonInGroup(m_ui_container["idol_btn_group"]["boost_tab_btn"].transform);
		m_idol_btn_group.AddButtonInGroup(m_ui_container["idol_btn_group"]["rank_tab_btn"].transform);
		m_idol_tab_group.AddTab(m_ui_container["idol_tab_group"]["boost_tab_status"].transform);
		m_idol_tab_group.AddTab(m_ui_container["idol_tab_group"]["rank_tab_status"].transform);
		idol_scroll_view = new CameraView();
		idol_scroll_view.Init(m_ui_container["idol_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
	}
	
	public override IEnumerator view_open(Hashtable hash_param) {
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		if (null != m_play_tween) {
			m_play_tween.Play(true);
		}
		
		
		// Both keys are required; the controller sets them on every open.
		m_map_idol_biref = (MapIdolBiref)hash_param["map_idol_biref"];
		int request_step = (int)hash_param["request_step"];
		if (request_step == 0)
		{
			m_ui_container["empty_page"].active = true;
			m_ui_container["mapldol_page"].active = false;
			m_ui_container["empty_page"]["window_top_root"]["title_desc"].text = m_map_idol_biref.m_name;
		}
		else if (request_step == 1)
		{

			m_ui_container["mapldol_page"].active = true;

			SetInfo(hash_param);

			int status = (int)hash_param["status"];
			// An extinct idol opens on the rank tab, and every other status opens on the boost
			// tab.
			switch (status) {

				case (int)MapIdolStatus.IDOL_STATUS_EXTINCT:

					MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_rank_tab_btn"), new Hashtable());
					break;
				default:

					MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_boost_tab_btn"), new Hashtable());
					break;
			}

			// The empty page is hidden only at the end of the frame in which the detail page was
			// shown and its tab was requested.
			yield return new WaitForEndOfFrame();

			m_ui_container["empty_page"].active = false;
		}
	}
	
	public override IEnumerator view_close(Hashtable hash_param) {
		// Resetting m_is_join here means the next rank or participant render starts counting
		// joined rows from scratch.
		m_is_join = false;
		BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
		if (null != max_box_collider) {
			max_box_collider.enabled = true;
		}
		
		// With a tween, closing plays it backwards; without one, the window is deactivated
		// directly.
		if (null != m_play_tween) {
			m_play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		// This stops the countdown so it does not keep ticking after the window closes.
		this.CancelInvoke();

		yield break;
	}
	
	/// <summary>
	/// Fills the header from the current brief. Any running countdown is cancelled before the
	/// status switch, so repeated calls keep at most one UpdateTime timer. The protected-occupied
	/// status shows no timer, and the other three show a countdown with their own instruction
	/// label. A status matching no case leaves the previous texts in place.
	/// </summary>
	private void SetInfo(Hashtable hash_param) {
		m_ui_container["window_top_root"]["title_desc"].text = m_map_idol_biref.m_name;
		m_ui_container["base_info_root"]["building_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, m_map_idol_biref.m_id);
		this.CancelInvoke("UpdateTime");
		switch (m_map_idol_biref.m_status) {
			case (int)MapIdolStatus.IDOL_STATUS_OCCUPIED_PROTECTED:
				m_ui_container["base_info_root"]["building_title_desc"].text = DocmData.GetEscLabel(60159, m_map_idol_biref.m_name);
				m_ui_container["base_info_root"]["building_desc"].text = DocmData.GetLabel(60160);
				m_ui_container["time_status_root"]["no_time_status"].SetTab();
				break;
			case (int)MapIdolStatus.IDOL_STATUS_EXTINCT:
				m_ui_container["base_info_root"]["building_title_desc"].text = DocmData.GetLabel(60163);
				m_ui_container["base_info_root"]["building_desc"].text = DocmData.GetLabel(60164);
				m_ui_container["time_status_root"]["have_time_status"].SetTab();
				m_ui_container["time_status_root"]["time_instruction_desc"].text = DocmData.GetLabel(60170);
				SetTime();
				this.InvokeRepeating("UpdateTime",1,1);
				break;
			case (int)MapIdolStatus.IDOL_STATUS_NONE_PROTECTED:
				m_ui_container["base_info_root"]["building_title_desc"].text = DocmData.GetLabel(60161);
				m_ui_container["base_info_root"]["building_desc"].text = DocmData.GetLabel(60162);
				m_ui_container["time_status_root"]["have_time_status"].SetTab();
				m_ui_container["time_status_root"]["time_instruction_desc"].text = DocmData.GetLabel(60169);
				SetTime();
				this.InvokeRepeating("UpdateTime",1,1);
				break;
			case (int)MapIdolStatus.IDOL_STATUS_OCCUPIED:
				m_ui_container["base_info_root"]["building_title_desc"].text = DocmData.GetLabel(60188);
				// if empty, it will not record alliance name and nick
				if (m_map_idol_biref.m_owner_alliance_nick_name != string.Empty && m_map_idol_biref.m_owner_alliance_name != string.Empty) {
					m_ui_container["base_info_root"]["building_desc"].text = DocmData.GetEscLabel(60189, DataUtil.GetFullUserName(m_map_idol_biref.m_owner_alliance_name, m_map_idol_biref.m_owner_kid, m_map_idol_biref.m_owner_alliance_nick_name, true));
				} else {
					m_ui_container["base_info_root"]["building_desc"].text = DocmData.GetLabel(60215);
				}
				m_ui_container["time_status_root"]["have_time_status"].SetTab();
				m_ui_container["time_status_root"]["time_instruction_desc"].text = DocmData.GetLabel(60171);
				SetTime();
				this.InvokeRepeating("UpdateTime",1,1);
				break;
		}
	}
	
	private bool SetTime() {
		bool is_time_out = false;
		
		// Remaining seconds are the end time minus game time. For example, an end of 1000 at game
		// time 940 shows 60 and returns false. Zero or negative values are still formatted and
		// return true.
		long dur_time = m_map_idol_biref.m_end_time - TimerManager.GameTime();
		if (dur_time <= 0) {
			is_time_out = true;
		}
		
		m_ui_container["time_status_root"]["time_desc"].text = Util.SecToString(dur_time);


		return is_time_out;
	}
	
	private void UpdateTime() {

		// The timer stops itself once the detail page is inactive.
		if (!m_ui_container["mapldol_page"].active)
		{
			this.CancelInvoke("UpdateTime");
			return;
		} 
		// On timeout the refresh is requested once and the timer stops; the refresh's SetInfo can
		// start a new one.
		if (SetTime()) {
			MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_refresh_map_idol_detail"), new Hashtable());
			this.CancelInvoke("UpdateTime");
		}
	}

	/// <summary>
	/// Set true by any rank or participant row with nonzero points; it only resets on close or
	/// refresh, so rows after a joined row skip the "not joined" label.
	/// </summary>
	bool m_is_join = false;
	
	private IEnumerator view_refresh_map_idol_detail (Hashtable hash_param) {


		
		m_is_join = false;
		m_map_idol_biref = (MapIdolBiref)hash_param["map_idol_biref"];

		SetInfo(hash_param);

		// Re-renders whichever tab is currently selected, judged by whether the boost button's
		// selected background is active.
		if (m_ui_container["boost_tab_btn"]["tab_selected_bg"].selfActive)
		{
			MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_boost_tab_btn"), new Hashtable());
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("MapIdol", "action_rank_tab_btn"), new Hashtable());
		}



		yield break;
	}

	#region view

	public void view_back_btn(Hashtable hash_param) {

	}

	MapIdolBiref m_map_idol_biref;
	List<MapIdolRank> m_map_idol_rank_list;
	public void view_boost_tab_btn(Hashtable hash_param) {

		SetBoostTabBtn(hash_param);
	}

	CameraView idol_scroll_view;

	private void SetBoostTabBtn(Hashtable hash_param) {
		
		m_idol_btn_group.ClickOnObject("boost_tab_btn");
		SetBoostTabStatus(hash_param);
	}

	public void view_rank_tab_btn(Hashtable hash_param) {
		
		SetRankTabBtn(hash_param);
	}

	private void SetRankTabBtn(Hashtable hash_param) {

		m_idol_btn_group.ClickOnObject("rank_tab_btn");
		SetRankTabStatus(hash_param);
	}

	#region boost tab

	/// <summary>
	/// "re_pos" is a required key; both tab actions in the controller always add it.
	/// </summary>
	private void SetBoostTabStatus(Hashtable hash_param) {
		m_idol_tab_group.SetTab("boost_tab_status");
		m_ui_container["split_status_root"]["boost_split_status"].SetTab();
		SetBoostListItem(hash_param);

		bool re_pos = (bool)hash_param["re_pos"];
		idol_scroll_view.UpdateView(re_pos);
	}

	/// <summary>
	/// The buff panel shows as active only for the occupied status; the other statuses each get
	/// their own explanation label. One row is created per buff reward in list order. Rows use one
	/// text color when the idol is occupied and another otherwise, and each row's shadow depth
	/// follows its index. The detail item is then placed under the boost list.
	/// </summary>
	private void SetBoostListItem(Hashtable hash_param) {
		List<BuffReward> br_list = (List<BuffReward>)hash_param["buff_reward_list"];

		if (m_map_idol_biref.m_status == (int)MapIdolStatus.IDOL_STATUS_OCCUPIED)
		{
			m_ui_container["buff_tab_group"]["active_tab_status"].SetTab();
		}
		else
		{
			m_ui_container["buff_tab_group"]["unactive_tab_status"].SetTab();
			switch (m_map_idol_biref.m_status) {
				case (int)MapIdolStatus.IDOL_STATUS_NONE_PROTECTED:
					m_ui_container["unactive_tab_status"]["unactive_detail_desc"].text = DocmData.GetLabel(60207);
					break;
				case (int)MapIdolStatus.IDOL_STATUS_EXTINCT:
					m_ui_container["unactive_tab_status"]["unactive_detail_desc"].text = DocmData.GetLabel(60208);
					break;
				case (int)MapIdolStatus.IDOL_STATUS_OCCUPIED_PROTECTED:
					m_ui_container["unactive_tab_status"]["unactive_detail_desc"].text = DocmData.GetLabel(60206);
					break;
			}
		}


		List<Transform> buff_item_list = new List<Transform>();
		ObjInstantian oi = new ObjInstantian();

		oi.Init(m_ui_container["boost_info_root"].transform, 0 ,0, 1);
		oi.Instantiate(br_list.Count, ref buff_item_list);

		for (int i = 0; i < br_list.Count; i++) {
			BuffReward br = br_list[i];
			m_ui_container[buff_item_list[i]]["boost_icon"].icon = br.m_icon_name;
			m_ui_container[buff_item_list[i]]["boost_icon"].limit_tex_size = 55f;
			m_ui_container[buff_item_list[i]]["boost_name_desc"].text = br.m_name;
			m_ui_container[buff_item_list[i]]["boost_add_desc"].text = DataUtil.GetBuffRewardNum (br);

			if (m_map_idol_biref.m_status == (int)MapIdolStatus.IDOL_STATUS_OCCUPIED)
			{
				m_ui_container[buff_item_list[i]]["boost_name_desc"].color   = UiUtil.IntToColor ("#4B340EFF");
				m_ui_container[buff_item_list[i]]["boost_add_desc"].color    = UiUtil.IntToColor ("#4B340EFF");
			}
			else
			{
				m_ui_container[buff_item_list[i]]["boost_name_desc"].color   = UiUtil.IntToColor ("#5E5E5DFF");
				m_ui_container[buff_item_list[i]]["boost_add_desc"].color    = UiUtil.IntToColor ("#5E5E5DFF");
			}
			UiUtil.SetShadowItemDepth(m_ui_container[buff_item_list[i]]["bg"].transform, i);
		}
		
		UiUtil.SetWidgetUpDown(m_ui_container["buff_time_detail_item"].transform, m_ui_container["boost_info_root"].transform, 0);
		
	}


	#endregion

	#region rank tab

	/// <summary>
	/// Occupied shows the rank list and extinct shows the participant list; other statuses show the
	/// no-rank state with no rows. m_map_idol_rank_list is set before SetItemList because
	/// SetItemList and the row callbacks read it.
	/// </summary>
	private void SetRankTabStatus(Hashtable hash_param) {
		m_idol_tab_group.SetTab("rank_tab_status");
		m_ui_container["split_status_root"]["rank_split_status"].SetTab();

		bool re_pos = (bool)hash_param["re_pos"];

		switch (m_map_idol_biref.m_status) {
			case (int)MapIdolStatus.IDOL_STATUS_OCCUPIED:
				
				m_ui_container["rank_split_root"]["have_three_split_status"].SetTab();
				m_ui_container["rank_status_root"]["have_rank_status"].SetTab();
				m_map_idol_rank_list = (List<MapIdolRank>)hash_param["map_idol_rank_list"];

				SetItemList(m_ui_container["rank_list_root"].transform, SetRankItem);
				// After the rows are built, the split root is placed relative to the list with an
				// offset of 10.
				UiUtil.SetWidgetUpDown(m_ui_container["split_status_root"].transform, m_ui_container["rank_list_root"].transform, 10);

				break;
			case (int)MapIdolStatus.IDOL_STATUS_EXTINCT:
				m_ui_container["rank_split_root"]["other_one_split_status"].SetTab();
				m_ui_container["rank_status_root"]["participants_status"].SetTab();
				m_map_idol_rank_list = (List<MapIdolRank>)hash_param["map_idol_participate_list"];

				SetItemList(m_ui_container["participants_list_root"].transform, SetParticipantsItem);
				UiUtil.SetWidgetUpDown(m_ui_container["split_status_root"].transform, m_ui_container["participants_list_root"].transform, 10);
				break;
			default:
				m_ui_container["rank_split_root"]["no_split_status"].SetTab();
				m_ui_container["rank_status_root"]["no_rank_status"].SetTab();

				break;
		}

		idol_scroll_view.UpdateView(re_pos);
	}

	/// <summary>
	/// Creates one row per entry of m_map_idol_rank_list, then calls SetValue with each row and its
	/// index.
	/// </summary>
	void SetItemList(Transform parent, Callback<Transform, int> SetValue) {
		ObjInstantian oi = new ObjInstantian();
		List<Transform> rind_list = new List<Transform>();
		
		oi.Init(parent, 0, 0, 1);
		oi.Instantiate(m_map_idol_rank_list.Count, ref rind_list);
		
		for (int i = 0; i < m_map_idol_rank_list.Count; i++) {
			SetValue(rind_list[i], i);
		}
	}

	
	void SetRankItem(Transform trans, int index) {
		// Rows at index 11 and above are created but hidden.
		if (index > 10) {
			m_ui_container[trans].active = false;
			return;
		}
		
		MapIdolRank mir = m_map_idol_rank_list[index];
		UITransform item = m_ui_container[trans];
		// The row name carries the alliance id in the form made by Util.AddParam; the controller's
		// item handlers read the first parameter of the clicked name.
		item.transform.name = Util.AddParam(mir.m_alliance_id) + "rank_item";

		if (mir.m_point != 0) {
			m_is_join = true;
		}

		// Applies to every row reached before any row with points. A zero-point row 0 gets this
		// text and then has it replaced by the label set below.
		if (!m_is_join) {
			item["self_status_root"]["no_join_status"]["item_desc"].text = DocmData.GetLabel(60219);
		}

		// Row 0 has its own layout. With points it is clickable and every label is bold; with no
		// points it is not clickable and shows a no-join message.
		if (index == 0) {
			if (mir.m_point != 0) {
				item["self_status_root"]["have_join_status"].SetTab();

				// Rank 1 shows an icon instead of the number; other ranks hide the icon and show
				// the number.
				if (mir.m_rank == 1) {
					item["rank_icon"].icon = DataUtil.GetIconName(92, 0);
					item["item_rank_desc"].active = false;
				} else {
					item["item_rank_desc"].text = mir.m_rank.ToString();
					item["rank_icon"].active = false;
				}
				trans.GetComponent<BoxCollider>().enabled = true;
				item["have_join_status"]["item_name_desc"].text = DataUtil.GetFullUserName(mir.m_alliance_name, mir.m_ksid, mir.m_alliance_nick_name, true);
				item["item_point_desc"].text = mir.m_point.ToString();
				UiUtil.SetLabelStyle(item["have_join_status"]["item_rank_desc"].transform, LabelStyle.Brown24B);
				UiUtil.SetLabelStyle(item["have_join_status"]["item_name_desc"].transform, LabelStyle.Brown24B);
				UiUtil.SetLabelStyle(item["have_join_status"]["item_point_desc"].transform, LabelStyle.Brown24B);
			} else {
				trans.GetComponent<BoxCollider>().enabled = false;
				item["self_status_root"]["no_join_status"].SetTab();
				item["self_status_root"]["no_join_status"]["item_desc"].text = DocmData.GetLabel(60174);
			}
		} else {
			// Rows after the first always use the joined layout, with a bold rank and regular name
			// and points.
			item["self_status_root"]["have_join_status"].SetTab();
			if (mir.m_rank == 1) {
				item["rank_icon"].icon = DataUtil.GetIconName(92, 0);
				item["item_rank_desc"].active = false;
			} else {
				item["item_rank_desc"].text = mir.m_rank.ToString();
				item["rank_icon"].active = false;
			}
			item["have_join_status"]["item_name_desc"].text = DataUtil.GetFullUserName(mir.m_alliance_name, mir.m_ksid, mir.m_alliance_nick_name, true);
			item["item_point_desc"].text = mir.m_point.ToString();
			UiUtil.SetLabelStyle(item["have_join_status"]["item_rank_desc"].transform, LabelStyle.Brown24B);
			UiUtil.SetLabelStyle(item["have_join_status"]["item_name_desc"].transform, LabelStyle.Brown24N);
			UiUtil.SetLabelStyle(item["have_join_status"]["item_point_desc"].transform, LabelStyle.Brown24N);
		}
		
	}

	/// <summary>
	/// Builds participant rows like SetRankItem but with no cap on the row count. Row 0 shows its
	/// points through a label, and the other rows show only the alliance name. Each row's shadow
	/// depth follows its index.
	/// </summary>
	void SetParticipantsItem(Transform trans, int index) {

		MapIdolRank mir = m_map_idol_rank_list[index];
		UITransform item = m_ui_container[trans];
		item.transform.name = Util.AddParam(mir.m_alliance_id) + "participants_item";

		if (mir.m_point != 0) {
			m_is_join = true;
		}
		
		if (!m_is_join) {
			item["self_status_root"]["no_join_status"]["item_desc"].text = DocmData.GetLabel(60219);
		}
		
		if (index == 0) {
			if (mir.m_point != 0) {
				trans.GetComponent<BoxCollider>().enabled = true;
				item["self_status_root"]["have_join_status"].SetTab();
				
				item["have_join_status"]["self_status"].SetTab();
				
				item["other_status_root"]["self_status"]["item_name_desc"].text = DataUtil.GetFullUserName(mir.m_alliance_name, mir.m_ksid, mir.m_alliance_nick_name, true);
				item["other_status_root"]["self_status"]["item_point_desc"].text = DocmData.GetEscLabel(60216, mir.m_point.ToString());

				UiUtil.SetLabelStyle(item["other_status_root"]["item_name_desc"].transform, LabelStyle.Brown24B);

				UiUtil.SetShadowItemDepth(item["have_join_status"]["bg"].transform, index);

			} else {
				trans.GetComponent<BoxCollider>().enabled = false;
				item["self_status_root"]["no_join_status"].SetTab();
				item["self_status_root"]["no_join_status"]["item_desc"].text = DocmData.GetLabel(60174);
				
				UiUtil.SetShadowItemDepth(item["no_join_status"]["bg"].transform, index);
			}
		} else {
			item["self_status_root"]["have_join_status"].SetTab();
			item["self_status_root"]["other_status"].SetTab();
			item["other_status_root"]["other_status"]["item_name_desc"].text = DataUtil.GetFullUserName(mir.m_alliance_name, mir.m_ksid, mir.m_alliance_nick_name, true);
			UiUtil.SetShadowItemDepth(item["have_join_status"]["bg"].transform, index);

		}
		
	}

	#endregion
	#endregion
}
