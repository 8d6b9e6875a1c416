/*
 * Drives the ranking window: a summary page with one champion per rank type for kingdoms or
 * alliances, and a detail page listing the ranked entries of one type. view_init must run first;
 * it prepares the UI elements, wires four scrolling lists to their row fillers and reads the
 * paging limits from RankModel. The group-button handlers fill the summary from a RankBrief list,
 * and view_get_detail fills the detail page from a RankDetail. Detail rows are revealed
 * refresh_num at a time. Reaching a list end asks the Rank controller for more, and fetched server
 * pages are kept in rank_dic by page number and appended to m_search_item_list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankView : WindowBaseView
{
	private UIPlayTween m_tween;
	private TabGroupGameobject m_rank_detail_list_title_tab_group;
	/// <summary>
	/// Page count from the last detail map; the AddMore methods stop requesting once rank_dic holds
	/// this many pages.
	/// </summary>
	private int m_total_page;
	/// <summary>
	/// Number of detail rows currently exposed to the list. It starts at min(default_num, entries),
	/// grows by refresh_num and is never left above m_search_item_list.Count.
	/// </summary>
	private int cur_add_num;
	private ButtonGroup m_rank_btn_group = new ButtonGroup();
	private TabGroup m_rank_list_tab_group = new TabGroup();
	private TabGroup m_page_list_tab_group = new TabGroup();
	private TabGroup m_rank_detail_list_tab_group = new TabGroup();
	private string rank_alliance_list_item = "rank_alliance_list_item";
	private string rank_kingdom_list_item = "rank_kingdom_list_item";
	private string rank_alliance_detail_list_item = "rank_alliance_detail_list_item";
	private string rank_kingdom_detail_list_item = "rank_kingdom_detail_list_item";
	private DynamicScrollObjList m_rank_alliance_list = new DynamicScrollObjList();
	private DynamicScrollObjList m_rank_kingdom_list = new DynamicScrollObjList();
	private DynamicScrollObjList m_rank_alliance_detail_list = new DynamicScrollObjList();
	private DynamicScrollObjList m_rank_kingdom_detail_list = new DynamicScrollObjList();
	private float m_item_height = 115f;
	private float m_detail_height = 70f;
	/// <summary>
	/// Backing data for both summary lists; a row's idx indexes this list directly.
	/// </summary>
	private List<RankBrief> m_rank_item_list = new List<RankBrief>();
	/// <summary>
	/// All detail entries loaded so far, in display order. Both detail row fillers index into it,
	/// and it grows when later pages arrive.
	/// </summary>
	private List<Rank> m_search_item_list = new List<Rank>();
	/// <summary>
	/// Loaded detail pages keyed by page number. Its key count serves as the number of pages
	/// fetched when deciding whether to request the next one.
	/// </summary>
	private Dictionary<int, List<Rank>> rank_dic = new Dictionary<int, List<Rank>>();
	/// <summary>
	/// These paging defaults are overwritten in view_init from RankModel, so they only apply before
	/// it runs.
	/// </summary>
	private int default_num = 20;
	private int refresh_num = 20;
	private int request_num = 100;
	private int show_max_num = 100;
	public override void view_init(Hashtable map)
	{
		m_tween = m_trans.GetComponent<UIPlayTween>();
		string[] names = new string[]
		{
			"rank_page",
			"rank_detail_page",
			"kingdom_group_btn",
			"alliance_group_btn",
			"rank_alliance_list_tab",
			"rank_kingdom_list_tab",
			"rank_alliance_list_root",
			"rank_kingdom_list_root",
			"rank_kingdom_detail_tab",
			"rank_alliance_detail_tab",
			"rank_kingdom_detail_list_root",
			"rank_alliance_detail_list_root",
			"page_num_bar",
			"page_num_label",
			"search_input_bar",
			"search_input_lable",
			"back_btn",
			"rank_detail_back_btn",
			"rank_page_title",
			"rank_detail_page_title",
			"rank_detail_list_title_tab_group",
			"rank_kingdom_detail_list_title",
			"rank_alliance_detail_list_title",
			"kingdom_detail_title_points",
			"alliance_detail_title_points"
		};
		m_ui_container.Prepare(names);
		// Only the two detail lists get RankDragStatus and an AddMore callback. The summary lists
		// get none and always expose their whole RankBrief list.
		this.m_rank_alliance_list.Init(this.m_ui_container["rank_alliance_list_panel"].transform, this.m_ui_container["rank_alliance_list_root"].transform, new DynamicScrollObjList.SetItemValueDelegate(this.SetRankAllianceItemValue), DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);
		this.m_rank_kingdom_list.Init(this.m_ui_container["rank_kingdom_list_panel"].transform, this.m_ui_container["rank_kingdom_list_root"].transform, new DynamicScrollObjList.SetItemValueDelegate(this.SetRankKingdomItemValue), DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);
		// The alliance detail list pairs with SetAllianceSearchItemValue and
		// AddMoreAllianceRankItem; the kingdom detail list pairs with SetPlayerSearchItemValue and
		// AddMoreRankItem.
		this.m_rank_alliance_detail_list.Init(this.m_ui_container["rank_alliance_detail_list_panel"].transform, this.m_ui_container["rank_alliance_detail_list_root"].transform, new DynamicScrollObjList.SetItemValueDelegate(this.SetAllianceSearchItemValue), DynamicScrollObjList.ScrollDirection.Vertical, new Callback(this.RankDragStatus), null, new Callback(this.AddMoreAllianceRankItem), 0, 50, false);
		this.m_rank_kingdom_detail_list.Init(this.m_ui_container["rank_kingdom_detail_list_panel"].transform, this.m_ui_container["rank_kingdom_detail_list_root"].transform, new DynamicScrollObjList.SetItemValueDelegate(this.SetPlayerSearchItemValue), DynamicScrollObjList.ScrollDirection.Vertical, new Callback(this.RankDragStatus), null, new Callback(this.AddMoreRankItem), 0, 50, false);
		this.m_rank_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.Color_Grey);
		this.m_rank_btn_group.AddButtonInGroup(this.m_ui_container["kingdom_group_btn"].transform);
		this.m_rank_btn_group.AddButtonInGroup(this.m_ui_container["alliance_group_btn"].transform);
		this.m_page_list_tab_group.AddTab(this.m_ui_container["rank_page"].transform);
		this.m_page_list_tab_group.AddTab(this.m_ui_container["rank_detail_page"].transform);
		this.m_rank_list_tab_group.AddTab(this.m_ui_container["rank_alliance_list_tab"].transform);
		this.m_rank_list_tab_group.AddTab(this.m_ui_container["rank_kingdom_list_tab"].transform);
		this.m_rank_detail_list_tab_group.AddTab(this.m_ui_container["rank_kingdom_detail_tab"].transform);
		this.m_rank_detail_list_tab_group.AddTab(this.m_ui_container["rank_alliance_detail_tab"].transform);
		// The third detail tab replaces both lists when a RankDetail has no entries.
		this.m_rank_detail_list_tab_group.AddTab(this.m_ui_container["no_rank_detail_tab"].transform);
		this.m_rank_detail_list_title_tab_group = this.m_ui_container["rank_detail_list_title_tab_group"].transform.GetComponent<TabGroupGameobject>();
		default_num = RankModel.GetRankDragShowNum();
		refresh_num = RankModel.GetRankDragShowNum();
		show_max_num = RankModel.GetRankShowMaxNum();
		request_num = RankModel.GetRankRequestNum();
	}

	public override IEnumerator view_open(Hashtable map)
	{
		// Activates the window before tweening it in. Opening always starts on the kingdom summary
		// by broadcasting its group action with the open map.
		this.m_ui_container[this.m_trans].active = true;
		if (this.m_tween != null)
		{
			this.m_tween.Play(true);
		}
		m_page_list_tab_group.SetTab(string.Empty);
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_kingdom_group_btn"), map);
		yield return false;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		// With a tween the window is only tweened out here; without one it is deactivated at once.
		if (this.m_tween != null)
		{
			this.m_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield return false;
	}

	private IEnumerator view_back_btn(Hashtable map)
	{
		if (this.m_tween != null)
		{
			this.m_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield return false;
	}

	private IEnumerator view_rank_detail_back_btn(Hashtable map)
	{
		// rank_class 1 returns to the alliance summary and any other value to the kingdom summary,
		// re-broadcasting with the same map.
		int rank_class = (int)map["rank_class"];
		if (rank_class == 1)
		{
			MsgManager.Broadcast(MsgHelper.Action("Rank", "action_alliance_group_btn"), map);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Rank", "action_kingdom_group_btn"), map);
		}
		yield break;
	}

	private void view_alliance_group_btn(Hashtable map)
	{
		// re_pos is optional and false when absent. It becomes SetLayerMaxIdx's second argument,
		// which view_get_detail passes as true for a freshly loaded list and the add-more handlers
		// pass as false when appending.
		bool time_stamp = false;
		if (map.ContainsKey("re_pos"))
		{
			time_stamp = ((bool)map["re_pos"]);
		}
		if (!this.m_ui_container["rank_page"].active)
		{
			m_page_list_tab_group.SetTab(this.m_ui_container["rank_page"].transform);
		}
		this.m_rank_list_tab_group.SetTab(this.m_ui_container["rank_alliance_list_tab"].transform);
		this.m_rank_btn_group.ClickOnObject(this.m_ui_container["alliance_group_btn"].transform);
		// Both summary lists read m_rank_item_list, so it is replaced with the new data before
		// SetLayerMaxIdx exposes all of its rows.
		this.m_rank_item_list = (List<RankBrief>)map["rank_list"];
		this.m_ui_container["rank_page_title"].text = DocmData.GetLabel(30006);
		this.m_rank_alliance_list.SetLayerMaxIdx(this.m_rank_item_list.Count, time_stamp, false, null);
	}

	private void view_kingdom_group_btn(Hashtable map)
	{
		bool time_stamp = false;
		if (map.ContainsKey("re_pos"))
		{
			time_stamp = ((bool)map["re_pos"]);
		}
		if (!this.m_ui_container["rank_page"].active)
		{
			m_page_list_tab_group.SetTab(this.m_ui_container["rank_page"].transform);
		}
		this.m_rank_list_tab_group.SetTab(this.m_ui_container["rank_kingdom_list_tab"].transform);
		this.m_rank_btn_group.ClickOnObject(this.m_ui_container["kingdom_group_btn"].transform);
		this.m_rank_item_list = (List<RankBrief>)map["rank_list"];
		this.m_ui_container["rank_page_title"].text = DocmData.GetLabel(30006);
		this.m_rank_kingdom_list.SetLayerMaxIdx(this.m_rank_item_list.Count, time_stamp, false, null);
	}

	/// <summary>
	/// Switches to the detail page and hides the not-ranked notice before view_get_detail, which
	/// itself returns early if the map has no rank_detail.
	/// </summary>
	private void preview__d_rank_item(Hashtable map)
	{
		m_page_list_tab_group.SetTab(this.m_ui_container["rank_detail_page"].transform);
		this.m_ui_container["not_in_rank_list_lb"].active = false;
		view_get_detail(map);
	}

	/// <summary>
	/// Unlike the preview handler, this exits before switching pages when rank_detail is missing,
	/// so the current page stays as it is.
	/// </summary>
	private IEnumerator view__d_rank_item(Hashtable map)
	{
		if (!map.ContainsKey("rank_detail"))
		{
			yield break;
		}
		m_page_list_tab_group.SetTab(this.m_ui_container["rank_detail_page"].transform);
		this.m_ui_container["not_in_rank_list_lb"].active = false;
		view_get_detail(map);
		yield return false;
	}

	private void view_get_detail(Hashtable map)
	{
		if (!map.ContainsKey("rank_detail"))
		{
			return;
		}
		// The map must carry total_page, rank_class, rank_detail, requesting and newhand_alliance;
		// a missing key gives null and the unboxing cast throws.
		this.m_total_page = (int)map["total_page"];
		int rank_class = (int)map["rank_class"];
		RankDetail rank_detail = (RankDetail)map["rank_detail"];
		bool requesting = (bool)map["requesting"];
		// m_search_item_list becomes the same list object as rank_detail.m_rank_list, so later
		// AddRange calls also extend that list.
		this.m_search_item_list = rank_detail.m_rank_list;
		// Every new detail restarts paging: rank_dic holds only page 1, so the next request asks
		// for page 2.
		this.rank_dic.Clear();
		if (this.rank_dic.ContainsKey(1))
		{
			this.rank_dic.Remove(1);
		}
		this.rank_dic.Add(1, this.m_search_item_list);
		bool is_newhand_alliance = (bool)map["newhand_alliance"];
		// The header cases are checked in order. Newhand alliance ranks get two fixed labels. An
		// alliance ranking where the player's alliance m_sid differs from their m_kindom_id hides
		// both labels and shows the not-ranked notice. A user rank with no positive user id or
		// alliance id, or with zero might, shows "--". Otherwise the rank and points are shown.
		if (is_newhand_alliance && rank_class == 1)
		{
			this.m_ui_container["details_rank_lable"].text = DocmData.GetLabel(28262);
			this.m_ui_container["details_points_lable"].text = DocmData.GetLabel(28263);
		}
		else if (rank_class == 1 && AllianceModel.HasJoin() && AllianceModel.GetSelfAlliance().m_sid != PlayerModel.GetSelfPlayerDetail().m_kindom_id)
		{
			this.m_ui_container["details_rank_lable"].active = false;
			this.m_ui_container["details_points_lable"].active = false;
			this.m_ui_container["not_in_rank_list_lb"].active = true;
		}
		else if ((rank_detail.m_user_rank.m_user_id <= 0 && rank_detail.m_user_rank.m_user_aid <= 0) || rank_detail.m_user_rank.m_might == 0L)
		{
			this.m_ui_container["details_rank_lable"].text = DocmData.GetEscLabel(30001, "--");
			this.m_ui_container["details_points_lable"].text = DocmData.GetEscLabel(30002, "--");
		}
		else
		{
			this.m_ui_container["details_rank_lable"].text = DocmData.GetEscLabel(30001, rank_detail.m_user_rank.m_rank.ToString());
			// Type 114 points go through Util.SecToDHMS instead of n0 formatting; for example,
			// 1234567 as n0 reads 1,234,567 under an English culture.
			if (rank_detail.m_user_rank.m_type != 114)
			{
				this.m_ui_container["details_points_lable"].text = DocmData.GetEscLabel(30002, rank_detail.m_user_rank.m_might.ToString("n0"));
			}
			else
			{
				this.m_ui_container["details_points_lable"].text = Util.SecToDHMS(rank_detail.m_user_rank.m_might);
			}
		}
		if (requesting)
		{
			this.m_ui_container["details_last_refresh_time_lable"].text = DocmData.GetEscLabel(30003, " ");
		}
		else
		{
			this.m_ui_container["details_last_refresh_time_lable"].text = DocmData.GetEscLabel(30003, Util.SecToYMDHMS(rank_detail.m_last_refresh_time));
		}
		this.m_ui_container["rank_detail_page_title"].text = rank_detail.m_rank_type_name;
		if (rank_detail.m_rank_list.Count > 0)
		{
			// rank_class 0 selects the kingdom detail list and title; any other value selects the
			// alliance ones.
			if (rank_class == 0)
			{
				this.m_rank_detail_list_tab_group.SetTab(this.m_ui_container["rank_kingdom_detail_tab"].transform);
				this.m_rank_detail_list_title_tab_group.SetTab(this.m_ui_container["rank_kingdom_detail_list_title"].transform);
				this.m_ui_container["kingdom_detail_title_points"].text = rank_detail.m_rank_type_name;
				// The first batch is min(default_num, entries). With default_num 20 and 12
				// entries, 12 rows are shown and cur_add_num becomes 12.
				int num = this.default_num;
				if (this.default_num > this.m_search_item_list.Count)
				{
					num = this.m_search_item_list.Count;
				}
				this.cur_add_num = num;
				this.m_rank_kingdom_detail_list.SetLayerMaxIdx(num, true, false, null);
			}
			else
			{
				this.m_rank_detail_list_tab_group.SetTab(this.m_ui_container["rank_alliance_detail_tab"].transform);
				this.m_rank_detail_list_title_tab_group.SetTab(this.m_ui_container["rank_alliance_detail_list_title"].transform);
				this.m_ui_container["alliance_detail_title_points"].text = rank_detail.m_rank_type_name;
				int num2 = this.default_num;
				if (this.default_num > this.m_search_item_list.Count)
				{
					num2 = this.m_search_item_list.Count;
				}
				this.cur_add_num = num2;
				this.m_rank_alliance_detail_list.SetLayerMaxIdx(num2, true, false, null);
			}
		}
		else
		{
			// With no entries the empty tab replaces both lists, but the column title still
			// follows rank_class.
			this.m_rank_detail_list_tab_group.SetTab(this.m_ui_container["no_rank_detail_tab"].transform);
			if (rank_class == 0)
			{
				this.m_rank_detail_list_title_tab_group.SetTab(this.m_ui_container["rank_kingdom_detail_list_title"].transform);
				this.m_ui_container["kingdom_detail_title_points"].text = rank_detail.m_rank_type_name;
			}
			else
			{
				this.m_rank_detail_list_title_tab_group.SetTab(this.m_ui_container["rank_alliance_detail_list_title"].transform);
				this.m_ui_container["alliance_detail_title_points"].text = rank_detail.m_rank_type_name;
			}
		}
	}

	/// <summary>
	/// Runs from the kingdom detail list's more-callback. The next page is requested only when
	/// fewer than show_max_num entries are loaded, the loaded count plus refresh_num exceeds
	/// request_num times the pages held, and more pages exist. With request_num 100, refresh_num
	/// 20, show_max_num 300 and m_total_page 3: after page 1 (100 entries), 120 &gt; 100, so
	/// request_page 2 is sent. With 200 entries in two pages, 220 &gt; 200 asks for page 3.
	/// Otherwise the broadcast carries an empty map.
	/// </summary>
	public void AddMoreRankItem()
	{
		Hashtable map = new Hashtable();
		if (m_search_item_list.Count < show_max_num && m_search_item_list.Count + refresh_num > this.request_num * this.rank_dic.Keys.Count && this.rank_dic.Keys.Count < this.m_total_page)
		{
			map.Add("need_request", true);
			map.Add("request_page", this.rank_dic.Keys.Count + 1);
		}
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_add_more_rank_item"), map);
	}

	/// <summary>
	/// Alliance counterpart of AddMoreRankItem, with the same request rule, broadcasting
	/// action_add_more_alliance_rank_item.
	/// </summary>
	public void AddMoreAllianceRankItem()
	{
		Hashtable map = new Hashtable();
		if (m_search_item_list.Count < show_max_num && m_search_item_list.Count + refresh_num > this.request_num * this.rank_dic.Keys.Count && this.rank_dic.Keys.Count < this.m_total_page)
		{
			Debug.Log("request page === " + (this.rank_dic.Keys.Count + 1));
			map.Add("need_request", true);
			map.Add("request_page", this.rank_dic.Keys.Count + 1);
		}
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_add_more_alliance_rank_item"), map);
	}

	public void RankDragStatus()
	{
	}

	public void RankReleaseStatus()
	{
		Debug.Log("RankReleaseStatus");
	}

	/// <summary>
	/// Handles the kingdom detail reply. With a page key, its rows are stored in rank_dic and
	/// appended; Remove before Add stops Dictionary.Add from throwing on a repeated page. Then
	/// cur_add_num grows by refresh_num, clamped to the loaded count: from 20, with refresh_num 20
	/// and 30 entries, it becomes 30, not 40.
	/// </summary>
	private IEnumerator view_add_more_rank_item(Hashtable map)
	{
		if (map.ContainsKey("page"))
		{
			List<Rank> rank_list = (List<Rank>)map["rank_list"];
			int page = (int)map["page"];

			if (this.rank_dic.ContainsKey(page))
			{
				rank_dic.Remove(page);
			}
			this.rank_dic.Add(page, rank_list);
			m_search_item_list.AddRange(rank_list);
		}
		cur_add_num += refresh_num;
		int max_idx = cur_add_num;
		if (max_idx > m_search_item_list.Count)
		{
			max_idx = m_search_item_list.Count;
		}
		cur_add_num = max_idx;
		Debug.Log("view_add_more_rank_item === " + max_idx);
		this.m_rank_kingdom_detail_list.SetLayerMaxIdx(max_idx, false, false, null);
		yield break;
	}

	/// <summary>
	/// Alliance counterpart of view_add_more_rank_item, extending the alliance detail list instead.
	/// </summary>
	private IEnumerator view_add_more_alliance_rank_item(Hashtable map)
	{
		if (map.ContainsKey("page"))
		{
			List<Rank> rank_list = (List<Rank>)map["rank_list"];
			int page = (int)map["page"];
			Debug.Log("get page === " + page);

			if (this.rank_dic.ContainsKey(page))
			{
				rank_dic.Remove(page);
			}
			this.rank_dic.Add(page, rank_list);
			m_search_item_list.AddRange(rank_list);

		}
		cur_add_num += refresh_num;
		int max_idx = cur_add_num;
		if (max_idx > m_search_item_list.Count)
		{
			max_idx = m_search_item_list.Count;
		}
		cur_add_num = max_idx;
		Debug.Log("view_add_more_alliance_rank_item === " + max_idx);
		this.m_rank_alliance_detail_list.SetLayerMaxIdx(max_idx, false, false, null);
		yield break;
	}

	private void SetRankAllianceItemValue(Transform cur_tran, int idx)
	{
		RankBrief rank_brief = this.m_rank_item_list[idx];
		cur_tran.name = Util.AddParam(rank_brief.m_Champion.m_type) + "rank_item";
		if (rank_brief.m_Champion.m_type != 114)
		{
			this.m_ui_container[cur_tran]["alliance_list_points"].text = rank_brief.m_Champion.m_might.ToString("n0");
		}
		else
		{
			this.m_ui_container[cur_tran]["alliance_list_points"].text = Util.SecToDHMS(rank_brief.m_Champion.m_might);
		}
		this.m_ui_container[cur_tran]["alliance_list_type"].text = rank_brief.m_rank_type_name;
		// Champions without a user name are shown by alliance nickname and alliance name, joined
		// through label 76 and limited to 20 by ConstrainStringSafe.
		if (rank_brief.m_Champion.m_user_name == string.Empty || rank_brief.m_Champion.m_user_name == null)
		{
			this.m_ui_container[cur_tran]["alliance_list_rank"].text = DocmData.GetEscLabel(37, UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(76, rank_brief.m_Champion.m_user_al_nick_name + "&" + rank_brief.m_Champion.m_user_alliance), 20, true));
		}
		else
		{
			this.m_ui_container[cur_tran]["alliance_list_rank"].text = DocmData.GetEscLabel(37, UiUtil.ConstrainStringSafe(rank_brief.m_Champion.m_user_name, 20, true));
		}
		// Background depth rises with the index, giving each row a distinct value; for example,
		// idx 0 gets -10000 and idx 3 gets -9997.
		this.m_ui_container[cur_tran]["item_bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
	}

	/// <summary>
	/// Kingdom summary row. Unlike the alliance row, its points are always n0-formatted, even for
	/// type 114.
	/// </summary>
	private void SetRankKingdomItemValue(Transform cur_tran, int idx)
	{
		RankBrief rank_brief = this.m_rank_item_list[idx];
		cur_tran.name = Util.AddParam(rank_brief.m_Champion.m_type) + "rank_item";
		this.m_ui_container[cur_tran]["kingdom_list_points"].text = rank_brief.m_Champion.m_might.ToString("n0");
		this.m_ui_container[cur_tran]["kingdom_list_type"].text = rank_brief.m_rank_type_name;
		// Name cases: no user name uses label 25, and a user without an alliance nickname is
		// limited to 10. Otherwise the nickname and name, joined via label 76, are limited to 20.
		if (rank_brief.m_Champion.m_user_name == string.Empty || rank_brief.m_Champion.m_user_name == null)
		{
			this.m_ui_container[cur_tran]["kingdom_list_rank"].text = DocmData.GetEscLabel(37, DocmData.GetLabel(25));
		}
		else if (rank_brief.m_Champion.m_user_al_nick_name == string.Empty || rank_brief.m_Champion.m_user_al_nick_name == null)
		{
			this.m_ui_container[cur_tran]["kingdom_list_rank"].text = DocmData.GetEscLabel(37, UiUtil.ConstrainStringSafe(rank_brief.m_Champion.m_user_name, 10, true));
		}
		else
		{
			this.m_ui_container[cur_tran]["kingdom_list_rank"].text = DocmData.GetEscLabel(37, UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(76, rank_brief.m_Champion.m_user_al_nick_name + "&" + rank_brief.m_Champion.m_user_name), 20, true));
		}
		this.m_ui_container[cur_tran]["item_bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
	}

	private void SetAllianceSearchItemValue(Transform cur_tran, int idx)
	{
		Rank rank = this.m_search_item_list[idx];
		cur_tran.name = Util.AddParam(rank.m_user_aid) + this.rank_alliance_detail_list_item;
		this.m_ui_container[cur_tran]["alliance_detail_list_name"].text = UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(76, rank.m_user_al_nick_name + "&" + rank.m_user_alliance), 20, true);
		if (rank.m_type != 114)
		{
			this.m_ui_container[cur_tran]["alliance_detail_list_points"].text = rank.m_might.ToString("n0");
		}
		else
		{
			this.m_ui_container[cur_tran]["alliance_detail_list_points"].text = Util.SecToDHMS(rank.m_might);
		}
		// Ranks 1 to 3 show the sprite DataUtil.GetIconName(92, rank - 1), so rank 1 uses index 0,
		// and hide the number. Every other rank, including 0 or negatives, shows the number and
		// hides the sprite.
		if (rank.m_rank >= 1 && rank.m_rank <= 3)
		{
			this.m_ui_container[cur_tran]["alliance_detail_list_rank_sp"].icon = DataUtil.GetIconName(92, rank.m_rank - 1);
			this.m_ui_container[cur_tran]["alliance_detail_list_rank_sp"].active = true;
			this.m_ui_container[cur_tran]["alliance_detail_list_rank"].active = false;
		}
		else
		{
			this.m_ui_container[cur_tran]["alliance_detail_list_rank"].text = rank.m_rank.ToString();
			this.m_ui_container[cur_tran]["alliance_detail_list_rank"].active = true;
			this.m_ui_container[cur_tran]["alliance_detail_list_rank_sp"].active = false;
		}
		this.m_ui_container[cur_tran]["click_background"].transform.GetComponent<UISprite>().depth = idx - 10000;
	}

	private void SetPlayerSearchItemValue(Transform cur_tran, int idx)
	{
		// Rows named drag_item are left untouched, so such a transform never gets its name or text
		// replaced.
		if (cur_tran.name.Equals("drag_item"))
		{
			return;
		}
		Rank rank = this.m_search_item_list[idx];
		cur_tran.name = Util.AddParam(rank.m_user_id) + this.rank_kingdom_detail_list_item;
		// Players without an alliance show only their name. Others show their alliance nickname
		// and name via label 76; both forms are limited to 20.
		if (string.IsNullOrEmpty(rank.m_user_alliance))
		{
			this.m_ui_container[cur_tran]["kingdom_detail_list_player_name"].text = UiUtil.ConstrainStringSafe(rank.m_user_name, 20, true);
		}
		else
		{
			this.m_ui_container[cur_tran]["kingdom_detail_list_player_name"].text = UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(76, rank.m_user_al_nick_name + "&" + rank.m_user_name), 20, true);
		}
		this.m_ui_container[cur_tran]["kingdom_detail_list_points"].text = rank.m_might.ToString("n0");
		if (rank.m_rank >= 1 && rank.m_rank <= 3)
		{
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank_sp"].icon = DataUtil.GetIconName(92, rank.m_rank - 1);
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank_sp"].active = true;
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank"].active = false;
		}
		else
		{
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank"].text = rank.m_rank.ToString();
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank"].active = true;
			this.m_ui_container[cur_tran]["kingdom_detail_list_rank_sp"].active = false;
		}
		this.m_ui_container[cur_tran]["click_background"].transform.GetComponent<UISprite>().depth = idx - 10000;
	}

	/// <summary>
	/// Opens the Error window with status 0 and the description for error 10008.
	/// </summary>
	private void SetErrorWindow()
	{
		string text = DocmData.GetErrorDesc(10008);
		int status = 0;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("status", status);
		hashtable.Add("content", text);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hashtable);
	}
}
