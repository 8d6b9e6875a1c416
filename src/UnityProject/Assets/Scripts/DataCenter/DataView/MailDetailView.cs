/*
 * Drives a full-screen mail window with two pages: a detail page for one system, alliance, event
 * or gem mail, and a conversation page listing the chat messages exchanged with one player.
 * view_open reads the mail type and broadcasts a MailDetail action. The view_ methods then take
 * Hashtable payloads to fill a page, flip marks, blocks, translations and gifts, or reset buttons
 * after a request. Each conversation item stores its index, mail id and sender side in its name,
 * so click handlers can read them back. The handlers share a per-mail translation toggle set, a
 * loading-widget handle and a one-second event countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailDetailView : WindowBaseView
{
	private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.MAIL_DETAIL_COLLECT;

	/// <summary>
	/// Event type value that makes the detail page show the theme event brief instead of the
	/// ordinary event brief.
	/// </summary>
	private const int THEME_EVENT_TYPE = 999;

	/// <summary>
	/// Tween on the window root, played forward on open and in reverse on close.
	/// </summary>
	private UIPlayTween m_play_tween;

	/// <summary>
	/// Mail shown on the detail page. It is replaced on every view_mail_detail_page call, and
	/// view_mark_btn flips its star flag in place.
	/// </summary>
	private MailDetail m_mail_detail = new MailDetail();

	/// <summary>
	/// Switches between the detail page and the conversation page, so only one of the two is
	/// visible at a time.
	/// </summary>
	private TabGroup m_page_tab = new TabGroup();

	/// <summary>
	/// Builds the reward rows of the detail page; view_init gives it a step of 92 per item.
	/// </summary>
	private ObjInstantian m_reward_list;

	/// <summary>
	/// Pair of star backgrounds (selected, unselected) for the detail mail.
	/// </summary>
	private TabGroup mark_status_tab_group = new TabGroup();

	/// <summary>
	/// Pair of detail headers: the system header and the alliance header.
	/// </summary>
	private TabGroup header_status_tab_group = new TabGroup();

	/// <summary>
	/// Pair of detail bodies: the alliance info card and the ordinary text body.
	/// </summary>
	private TabGroup mail_status_tab_group = new TabGroup();

	/// <summary>
	/// Top bar of the detail page: gem mails show a title and all other paged mails show the
	/// previous/next bar.
	/// </summary>
	private TabGroup m_mail_top_status_tab_group = new TabGroup();

	/// <summary>
	/// Valid and invalid accept states, used only for alliance invite mails.
	/// </summary>
	private TabGroup m_invite_mail_invalid_status_tab_group = new TabGroup();

	private CameraView m_camera_view;

	private CameraView m_player_mail_page_camera_view;

	/// <summary>
	/// Item transforms of the conversation list, refilled by GopInstantiate on each rebuild; entry
	/// i pairs with message i of m_player_mail.
	/// </summary>
	private List<Transform> mc_tran_list = new List<Transform>();

	/// <summary>
	/// Pooled conversation list that calls AddMoreMailItem when it is dragged to its top.
	/// </summary>
	private InstantianObjList m_player_mail_list = new InstantianObjList();

	private GameObject m_player_item;

	private UIDraggableCamera m_dragable_camera_sp;

	/// <summary>
	/// Conversation data parsed from m_detail_mail_list; the block and mark handlers flip its
	/// m_block and m_star flags locally.
	/// </summary>
	private PlayerMail m_player_mail;

	/// <summary>
	/// Raw list behind the conversation page; SetCameraPos uses its count to recognise the last
	/// item.
	/// </summary>
	private DetailMailList m_detail_mail_list;

	/// <summary>
	/// Set of mail ids whose translation state is flipped away from the global setting; values are
	/// empty strings and only key presence matters. With translation on, a listed id shows the
	/// original text; with it off, a listed id shows the translation. view_close clears it.
	/// </summary>
	private Hashtable m_no_translate_table = new Hashtable();

	/// <summary>
	/// Global translation setting, read from config on every open.
	/// </summary>
	private bool m_translate_turn_on;

	/// <summary>
	/// Seconds left on the shown event brief; UpdateEventBriefTime counts it down by one each
	/// second.
	/// </summary>
	private long m_time_left;

	/// <summary>
	/// Conversation item clicked last; its popup is hidden when the list is dragged.
	/// </summary>
	private Transform m_last_click_tran;

	/// <summary>
	/// The mail_type passed to view_open; it decides which page opens and which bubble style
	/// SetItemValue uses.
	/// </summary>
	private int m_display_type;

    /// <summary>
    /// Theme event data from the last SetThemeEventBriefItemValue call; view_theme_event_brief_root
    /// compares its end time with game time.
    /// </summary>
    private ThemeBasicEventBrief m_event_brief = new ThemeBasicEventBrief();

	/// <summary>
	/// Loading widget that SetBtnGrayRequest places over a pressed button; CleanLoadAnim destroys
	/// it before a new one is stored and whenever a page refreshes.
	/// </summary>
	private GameObject m_load_anim;

	/// <summary>
	/// Brief root the countdown writes into: event_brief_root or theme_event_brief_root, whichever
	/// Set...BriefItemValue ran last.
	/// </summary>
	private Transform m_event_transform;

	/// <summary>
	/// Action name handed to the gift animation, so it can report back when an uncollected gift is
	/// opened.
	/// </summary>
	private string m_callback = string.Empty;

	/// <summary>
	/// Whether the brief's event is still running. It picks the live event window or the history
	/// window when the brief is clicked, and it is cleared when the countdown reaches zero.
	/// </summary>
	private bool m_is_event_active;

	/// <summary>
	/// Caches the tween, prepares the named UI nodes and builds the tab groups and list helpers. It
	/// must run before any other view_ method, since they all index m_ui_container and use these
	/// helpers. Each tab group holds two nodes, so SetTab on one hides the other.
	/// </summary>
	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(new string[]{
			"mail_detail_page",
			"mail_detail_scroll_view",
			"mail_detail_list_item",
			"item_list_root",

			"other_status_root",
			"alliance_foreign_status_root",
			"collect_status_root",
			"have_collect_status",
			"have_no_collect_status",
			"reward_list_root",

			"mail_tab_root",
			"player_mail_page",
			"mail_page_tab_root",
			"mail_list_panel",
			"mail_item_list",
			"mail_list_item",

            "others_status_root",
            "self_status_root",
            "click_status",

            "alliance_invitation_root",
            "list_bg",
            "reward_item_list_root"
        });

		m_page_tab.AddTab(m_ui_container["mail_detail_page"].transform);
		m_page_tab.AddTab(m_ui_container["player_mail_page"].transform);

		mark_status_tab_group.AddTab(m_ui_container["mark_select_bg"].transform);
		mark_status_tab_group.AddTab(m_ui_container["mark_unselect_bg"].transform);

		header_status_tab_group.AddTab(m_ui_container["system_mail_status"].transform);
		header_status_tab_group.AddTab(m_ui_container["alliance_mail_status"].transform);

		mail_status_tab_group.AddTab(m_ui_container["alliance_foreign_status_root"].transform);
		mail_status_tab_group.AddTab(m_ui_container["other_status_root"].transform);

		// Gem mails use gem_title_root; every other paged type uses page_status with its previous
		// and next buttons.
		m_mail_top_status_tab_group.AddTab(m_ui_container["mail_detail_page"]["gem_title_root"].transform);
		m_mail_top_status_tab_group.AddTab(m_ui_container["mail_detail_page"]["page_status"].transform);

		m_invite_mail_invalid_status_tab_group.AddTab(m_ui_container["mail_detail_page"]["accept_status_root"]["valid_status"].transform);
		m_invite_mail_invalid_status_tab_group.AddTab(m_ui_container["mail_detail_page"]["accept_status_root"]["invalid_status"].transform);

		m_reward_list = new ObjInstantian();
		// Reward items are laid out with a step of 92 under reward_item_list.
		m_reward_list.Init(m_ui_container["reward_list_root"]["reward_item_list"].transform, 92.0f, 0.0f);

		m_camera_view = new CameraView();
		m_camera_view.Init(m_ui_container["mail_detail_page"]["mail_detail_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

		// Conversation items use a step of 200. Dragging the list to its top calls
		// AddMoreMailItem, which asks for more items.
		m_player_mail_list.Init(m_ui_container["mail_list_panel"].transform, m_ui_container["mail_item_list"].transform, m_player_item, 200.0f);
		m_player_mail_list.SetDragTopCallback(AddMoreMailItem);
	}

	/// <summary>
	/// Shows the window, loads fixed icons and reads the translation setting, then picks a page
	/// from mail_type, which must be a boxed int. Player mail and user message types open the
	/// conversation page and pass delete_refresh through; that key must then hold a bool, or the
	/// unboxing cast throws. Every other type opens the detail page with an empty map.
	/// </summary>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		Util.SetActive(m_trans, true);
		m_play_tween.Play(true);
		IconCtrl.LoadIcon(m_ui_container["alliance_invitation_root"]["sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 12), false);
        IconCtrl.LoadIcon(m_ui_container["others_status_root"]["click_status"]["item_btn_root"]["tips_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 33), false);
		IconCtrl.LoadIcon(m_ui_container["self_status_root"]["click_status"]["tips_root"]["tips_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 33), false);

		m_time_left = 0;
		// Read on each open, so a changed setting applies the next time the window opens.
		m_translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);

		m_display_type = (int)hash_param["mail_type"];
		m_time_left = 0;
		if (m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_MAIL || m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_USER_MESSAGE)
		{
			Hashtable map = new Hashtable();
			map.Add("delete_refresh", (bool)hash_param["delete_refresh"]);
			MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_player_mail_page"), map);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_mail_detail_page"), new Hashtable());
		}
		yield break;
	}

	/// <summary>
	/// Fills the detail page from the map keys mail_detail, cache_detail_mail and idx_in_list, then
	/// refreshes the scroll view, the loading widget and button graying. Paged types swap the
	/// previous and next buttons for disabled counterparts at the list ends. With 3 cached mails,
	/// index 0 hides previous and shows next, and index 2 shows previous and hides next. With a
	/// single mail both are hidden. Gem mails need no cache keys. Types absent from the switch
	/// leave the top bar as it was.
	/// </summary>
	IEnumerator view_mail_detail_page(Hashtable map)
	{
		m_page_tab.SetTab(m_ui_container["mail_detail_page"].transform);
		m_mail_detail = (MailDetail)map["mail_detail"];

		switch (m_mail_detail.m_display_type)
		{
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION_REMINDER:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_ALLIANCE_FOREIN:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_EVENT:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_FIGHT:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_KING:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_SYSTEM:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_ALLIANCE_INVITE:
            case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_OTHER:
			{
				m_mail_top_status_tab_group.SetTab(m_ui_container["mail_detail_page"]["page_status"].transform);
				DetailMailList cache_detail_mail = (DetailMailList)map["cache_detail_mail"];
				int idx_in_list = (int)map["idx_in_list"];
				if (idx_in_list == 0)
				{
					SetLastPageBtn(false);
				}
				else
				{
					SetLastPageBtn(true);
				}
				
				if (idx_in_list == cache_detail_mail.m_mail_detail_list.Count - 1)
				{
					SetNextPageBtn(false);
				}
				else
				{
					SetNextPageBtn(true);
				}
				break;
			}
			case (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_GEM:
			{
				m_mail_top_status_tab_group.SetTab(m_ui_container["mail_detail_page"]["gem_title_root"].transform);
				break;
			}
		}
		SetMailDetail(map);
		// The scroll view is refreshed after SetMailDetail has changed the content heights.
		m_camera_view.UpdateView(true, false, true);
		CleanLoadAnim();
		// A collect request from an earlier page may still be pending, so every grayable widget is
		// re-grayed or reset to match.
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		SetGrayBtn(grays);

		yield break;
	}

	/// <summary>
	/// Grays every RestoreGrayColor under the window while a MAIL_DETAIL_COLLECT request is pending
	/// and restores them all otherwise, so a freshly drawn page reflects a request still in flight.
	/// </summary>
	private void SetGrayBtn(RestoreGrayColor[] grays)
	{
		if (NetParamCtlModel.IsWaitingForReq(BUTTON_TYPE.MAIL_DETAIL_COLLECT))
		{
			foreach (RestoreGrayColor gray in grays)
			{
				gray.SetGray();
			}
		}
		else
		{
			foreach (RestoreGrayColor gray in grays)
			{
				gray.Reset();
			}
		}
	}

	/// <summary>
	/// Shows either the live previous-page button or its disabled counterpart, never both.
	/// </summary>
	void SetLastPageBtn(bool show_last)
	{
		if (show_last)
		{
			m_ui_container["mail_detail_page"]["page_status"]["last_page_btn"].active = true;
			m_ui_container["mail_detail_page"]["page_status"]["no_last_page_btn"].active = false;
		}
		else
		{
			m_ui_container["mail_detail_page"]["page_status"]["last_page_btn"].active = false;
			m_ui_container["mail_detail_page"]["page_status"]["no_last_page_btn"].active = true;
		}
	}

	/// <summary>
	/// Shows either the live next-page button or its disabled counterpart, never both.
	/// </summary>
	void SetNextPageBtn(bool show_next)
	{
		if (show_next)
		{
			m_ui_container["mail_detail_page"]["page_status"]["next_page_btn"].active = true;
			m_ui_container["mail_detail_page"]["page_status"]["no_next_page_btn"].active = false;
		}
		else
		{
			m_ui_container["mail_detail_page"]["page_status"]["next_page_btn"].active = false;
			m_ui_container["mail_detail_page"]["page_status"]["no_next_page_btn"].active = true;
		}
	}

	/// <summary>
	/// Shows the conversation page and rebuilds its list. A re_pos value already set by a caller
	/// survives: the translate toggle passes false to keep the scroll position. A plain refresh
	/// gets re_pos true, so the list scrolls to its first item.
	/// </summary>
	IEnumerator view_player_mail_page(Hashtable map)
	{
		m_page_tab.SetTab(m_ui_container["player_mail_page"].transform);

		bool delete_refresh = false;
		if (map.ContainsKey("delete_refresh"))
		{
			delete_refresh = (bool)map["delete_refresh"];
		}

		if (!delete_refresh)
		{
			if (!map.ContainsKey("re_pos"))
			{
				map.Add("re_pos", true);
			}
		}

		SetPlayerMailList(map);
		CleanLoadAnim();
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		SetGrayBtn(grays);
		yield break;
	}

	/// <summary>
	/// Fills the header, the event brief roots, the body, the star mark and the reply button. The
	/// brief roots are set before the body on purpose: SetNormalMail may hide them again when the
	/// mail has no event id, and swapping the order would leave them visible. Union mails use the
	/// alliance header. Foreign, reminder and fight mails use the system header with a 140 icon
	/// limit, and all remaining types use it with a 197 limit.
	/// </summary>
	private void SetMailDetail(Hashtable map)
	{
		m_ui_container["full_screen_window_frame"]["mail_detail_page_title"].text = m_mail_detail.m_from;
		if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION)
		{
			header_status_tab_group.SetTab(m_ui_container["alliance_mail_status"].transform);
			m_ui_container["alliance_mail_status"]["from_content_lb"].text = m_mail_detail.m_from;
			m_ui_container["alliance_mail_status"]["system_icon"].icon = m_mail_detail.m_icon_name;
			m_ui_container["alliance_mail_status"]["system_icon"].limit_tex_size = 140;
			m_ui_container["alliance_mail_status"]["mail_detail_date_lb"].text = Util.GetMonthDayTime(m_mail_detail.m_time);
		}
		else if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_ALLIANCE_FOREIN ||
				m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION_REMINDER ||
				m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_FIGHT ||
				m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_ALLIANCE_FOREIN)
		{
			header_status_tab_group.SetTab(m_ui_container["system_mail_status"].transform);
			m_ui_container["system_mail_status"]["title_content_lb"].text = m_mail_detail.m_title;
			m_ui_container["system_mail_status"]["from_content_lb"].text = m_mail_detail.m_from;
			m_ui_container["system_mail_status"]["system_icon"].icon = m_mail_detail.m_icon_name;
			m_ui_container["system_mail_status"]["system_icon"].limit_tex_size = 140;
            m_ui_container["system_mail_status"]["mail_detail_date_lb"].text = Util.GetMonthDayTime(m_mail_detail.m_time);
		}
		else
		{
			header_status_tab_group.SetTab(m_ui_container["system_mail_status"].transform);
			m_ui_container["system_mail_status"]["title_content_lb"].text = m_mail_detail.m_title;
			m_ui_container["system_mail_status"]["from_content_lb"].text = m_mail_detail.m_from;
			m_ui_container["system_mail_status"]["system_icon"].icon = m_mail_detail.m_icon_name;
			m_ui_container["system_mail_status"]["system_icon"].limit_tex_size = 197;
            m_ui_container["system_mail_status"]["mail_detail_date_lb"].text = Util.GetMonthDayTime(m_mail_detail.m_time);
		}

		// Event mails show one of the two briefs: event type 999 picks the theme brief and any
		// other type the ordinary one. Non-event mails hide both.
		if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_EVENT)
		{
			if (m_mail_detail.m_event_type != THEME_EVENT_TYPE)
			{
				m_ui_container["mail_detail_page"]["event_brief_root"].active = true;
				m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = false;
			}
			else
			{
				m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = true;
				m_ui_container["mail_detail_page"]["event_brief_root"].active = false;
			}
		}
		else
		{
			m_ui_container["mail_detail_page"]["event_brief_root"].active = false;
			m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = false;
		}

		// Mails that carry alliance info use the alliance card; all others go through
		// SetNormalMail, which needs map for theme event briefs.
		if (m_mail_detail.m_has_al_info)
		{
			SetAlForeignMail();
		}
		else
		{
			SetNormalMail(map);
		}

		// Both the tab group and the explicit active flags are set, so exactly one star background
		// is visible.
		if (m_mail_detail.m_star)
		{
			mark_status_tab_group.SetTab(m_ui_container["mark_select_bg"].transform);
			m_ui_container["mark_select_bg"].active = true;
			m_ui_container["mark_unselect_bg"].active = false;
		}
		else
		{
			mark_status_tab_group.SetTab(m_ui_container["mark_unselect_bg"].transform);
			m_ui_container["mark_select_bg"].active = false;
			m_ui_container["mark_unselect_bg"].active = true;
		}

		// Only union and king mails show the reply button.
		if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION ||
			m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_KING)
		{
			m_ui_container["mail_detail_page"]["reply_btn"].active = true;
		}
		else
		{
			m_ui_container["mail_detail_page"]["reply_btn"].active = false;
		}
	}

	/// <summary>
	/// Fills the text body, then picks a button layout from m_can_jump, m_has_reward and
	/// m_has_collect_reward. It stacks the text box, reward list and buttons with SetWidgetUpDown
	/// and then sizes the background to the body. Rewards get one row each, labelled as name, " * "
	/// and count. Event briefs are filled only in the reward layout without a jump button.
	/// </summary>
	private void SetNormalMail(Hashtable map)
	{
		m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_content;
		bool no_translate = true;
		// Translation is skipped when there is no translated text, when it equals the original,
		// when the current user sent the mail, or when it is already in the user's language.
		// Otherwise the global setting and m_no_translate_table choose the text. For example, with
		// translation on and the id not in the table, the translation is shown with a label naming
		// the source language.
		if (string.IsNullOrEmpty(m_mail_detail.m_translate_content) ||
			m_mail_detail.m_translate_content == m_mail_detail.m_content ||
			m_mail_detail.m_player_id.m_sender_id == UserData.GetUserId() ||
			m_mail_detail.m_raw_language == UserData.GetLanguageId())
		{
			no_translate = true;
            m_ui_container["other_status_root"]["text_box"]["translate_root"].active = false;
			m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_content;
		}
		else
		{
			if (m_translate_turn_on)
			{
				if (!m_no_translate_table.ContainsKey(m_mail_detail.m_id))
				{
					no_translate = false;
					m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_translate_content;
                    m_ui_container["other_status_root"]["text_box"]["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(m_mail_detail.m_raw_language));
				}
				else
				{
					no_translate = false;
					m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_content;
                    m_ui_container["other_status_root"]["text_box"]["translate_root"]["translate_desc"].text = DocmData.GetLabel(28311);
				}
			}
			else
			{
				if (m_no_translate_table.ContainsKey(m_mail_detail.m_id))
				{
					no_translate = false;
					m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_translate_content;
                    m_ui_container["other_status_root"]["text_box"]["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(m_mail_detail.m_raw_language));
				}
				else
				{
					no_translate = false;
					m_ui_container["other_status_root"]["mail_detail_text"].text = m_mail_detail.m_content;
                    m_ui_container["other_status_root"]["text_box"]["translate_root"]["translate_desc"].text = DocmData.GetLabel(28311);
				}
			}
            // With translation in play, the translate row is placed 5 below the mail text.
            UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["mail_detail_text"].transform, m_ui_container["other_status_root"]["text_box"]["translate_root"].transform, 5, true);
		}

		// Whatever was chosen above, only union mails keep the translate row visible; every other
		// type hides it and keeps the chosen text.
		if (m_mail_detail.m_display_type != (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_UNION)
		{
			no_translate = true;
		}

		mail_status_tab_group.SetTab(m_ui_container["other_status_root"].transform);
        m_ui_container["other_status_root"]["text_box"]["translate_root"].active = !no_translate;

		// m_has_collect_reward true picks the have_no_collect layouts and false the have_collect
		// ones, in both the jump and the no-jump branch. After a successful collect,
		// view_success_callback switches to the have_no_collect layout.
		if (m_mail_detail.m_can_jump)
		{
			Transform cur_trans;
			if (m_mail_detail.m_has_reward)
			{
				if (m_mail_detail.m_has_collect_reward)
				{
					m_ui_container["other_status_root"]["have_no_collect_and_jump_status"].SetTab();
					cur_trans = m_ui_container["other_status_root"]["have_no_collect_and_jump_status"].transform;
				}
				else
				{
					m_ui_container["other_status_root"]["have_collect_and_jump_status"].SetTab();
					cur_trans = m_ui_container["other_status_root"]["have_collect_and_jump_status"].transform;
				}
			}
			else
			{
				m_ui_container["other_status_root"]["only_jump_status"].SetTab();
				cur_trans = m_ui_container["other_status_root"]["only_jump_status"].transform;
			}

			// Each layout has its own jump_btn, so the label is set on the node under the chosen
			// layout.
			SetJumpBtnLabel(cur_trans);

			// Hidden first, so a jump mail without rewards never shows a reward list left from the
			// previous mail.
			m_ui_container["reward_list_root"].active = false;
			if (m_mail_detail.m_has_reward)
			{
				m_ui_container["reward_list_root"].active = true;
				List<Reward> reward_list = new List<Reward>();
				reward_list = m_mail_detail.m_reward_list;
				List<Transform> item_list = new List<Transform>();
				// Creates exactly reward_list.Count rows; item_list[i] is paired with
				// reward_list[i] below.
				m_reward_list.Instantiate(reward_list.Count, ref item_list);
				// The list background is sized to the rows plus 20.
				UiUtil.SetBackgroundHeight(m_ui_container["reward_list_item_root"]["reward_item_list"].transform, m_ui_container["list_bg"].transform, 20);
				for (int i = 0; i < reward_list.Count; i++)
				{
					UITransform ui_transform = new UITransform(item_list[i]);
					Reward reward = reward_list[i];
					// Rewards of type 1 pass true as SetReward's fourth argument; all other types
					// pass false.
					if (reward.m_type == 1)
					{
						RewardUtil.SetReward(ui_transform["icon"].transform, reward_list[i], true, true, true);
					}
					else
					{
						RewardUtil.SetReward(ui_transform["icon"].transform, reward_list[i], true, false, true);
					}
					ui_transform["desc"].text = reward_list[i].m_name + " * " + reward_list[i].m_num;
				}

				Transform reward_list_item_root = m_ui_container["reward_list_item_root"].transform;

				// Vertical chain: reward list 30 below the text box, item rows 4 below the reward
				// title, buttons 10 below the reward list. The background is then sized to the
				// whole body plus 60 and pinned at y 448.
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["text_box"].transform, m_ui_container["other_status_root"]["reward_list_root"].transform, 30, true);
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["reward_title"].transform, m_ui_container["reward_item_list_root"].transform, 4, true);
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["reward_list_root"].transform, m_ui_container["collect_status_root"].transform, 10, true);

				UiUtil.SetBackgroundHeight(m_ui_container["mail_detail_page"]["other_status_root"].transform, m_ui_container["mail_detail_page"]["normal_bg"].transform, 60);
				m_ui_container["mail_detail_page"]["normal_bg"].transform.localPosition = new Vector3(0, 448, 0);
			}
			else
			{
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["text_box"].transform, m_ui_container["collect_status_root"].transform, 30, true);
				// Without a positive event id, neither brief is shown, even on event mails.
				if (m_mail_detail.m_event_id <= 0)
				{
					m_ui_container["mail_detail_page"]["event_brief_root"].active = false;
					m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = false;
				}

				UiUtil.SetBackgroundHeight(m_ui_container["mail_detail_page"]["other_status_root"].transform, m_ui_container["mail_detail_page"]["normal_bg"].transform, 60);
				m_ui_container["mail_detail_page"]["normal_bg"].transform.localPosition = new Vector3(0, 448, 0);
			}
		}
		else
		{
			// No jump button: reward mails show a collect layout and may fill an event brief;
			// mails without rewards use only the size widget.
			if (m_mail_detail.m_has_reward)
			{
				m_ui_container["reward_list_root"].active = true;
				List<Reward> reward_list = new List<Reward>();
				reward_list = m_mail_detail.m_reward_list;
				List<Transform> item_list = new List<Transform>();
				m_reward_list.Instantiate(reward_list.Count, ref item_list);
				UiUtil.SetBackgroundHeight(m_ui_container["reward_list_item_root"]["reward_item_list"].transform, m_ui_container["list_bg"].transform, 20);
				for (int i = 0; i < reward_list.Count; i++)
				{
					UITransform ui_transform = new UITransform(item_list[i]);
					Reward reward = reward_list[i];
					if (reward.m_type == 1)
					{
						RewardUtil.SetReward(ui_transform["icon"].transform, reward_list[i], true, true, true);
					}
					else
					{
						RewardUtil.SetReward(ui_transform["icon"].transform, reward_list[i], true, false, true);
					}
					ui_transform["desc"].text = reward_list[i].m_name + " * " + reward_list[i].m_num;
				}

				Transform reward_list_item_root = m_ui_container["reward_list_item_root"].transform;

				// Same rule as the jump branch: true picks have_no_collect_status, false picks
				// have_collect_status.
				if (m_mail_detail.m_has_collect_reward)
				{
					m_ui_container["other_status_root"]["have_no_collect_status"].SetTab();
				}
				else
				{
					m_ui_container["other_status_root"]["have_collect_status"].SetTab();
				}

				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["reward_title"].transform, m_ui_container["reward_item_list_root"].transform, 4, true);
				// Here the reward list sits 12 below the text box, not the 30 used in the jump
				// layout.
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["text_box"].transform, m_ui_container["reward_list_root"].transform, 12, true);
				UiUtil.SetWidgetUpDown(m_ui_container["other_status_root"]["reward_list_root"].transform, m_ui_container["collect_status_root"].transform, 10, true);

				UiUtil.SetBackgroundHeight(m_ui_container["mail_detail_page"]["other_status_root"].transform, m_ui_container["mail_detail_page"]["normal_bg"].transform, 60);
				m_ui_container["mail_detail_page"]["normal_bg"].transform.localPosition = new Vector3(0, 448, 0);

				// Only event mails with a positive event id fill a brief, then hang it below the
				// background: 2 below for the ordinary brief and 0 for the theme brief.
				if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_EVENT)
				{
					if (m_mail_detail.m_event_id <= 0)
					{
						m_ui_container["mail_detail_page"]["event_brief_root"].active = false;
						m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = false;
					}
					else
					{
						if (m_mail_detail.m_event_type != THEME_EVENT_TYPE)
						{
							long event_id = m_mail_detail.m_event_id;
							SetEventBriefItemValue(event_id);
							UiUtil.SetWidgetUpDown(m_ui_container["mail_detail_page"]["normal_bg"].transform, m_ui_container["mail_detail_page"]["event_brief_root"].transform, 2, true);
						}
						else
						{
							SetThemeEventBriefItemValue(map);
							UiUtil.SetWidgetUpDown(m_ui_container["mail_detail_page"]["normal_bg"].transform, m_ui_container["mail_detail_page"]["theme_event_brief_root"].transform, 0, true);
						}
					}

				}
			}
			else
			{
				// Plain mail without rewards or jump: the reward list is hidden and the background
				// sits at x -2 instead of 0.
				if (m_mail_detail.m_event_id <= 0)
				{
					m_ui_container["mail_detail_page"]["event_brief_root"].active = false;
					m_ui_container["mail_detail_page"]["theme_event_brief_root"].active = false;
				}
				m_ui_container["other_status_root"]["size_bound_widget"].SetTab();
				m_ui_container["reward_list_root"].active = false;

				UiUtil.SetBackgroundHeight(m_ui_container["mail_detail_page"]["other_status_root"].transform, m_ui_container["mail_detail_page"]["normal_bg"].transform, 60);
				m_ui_container["mail_detail_page"]["normal_bg"].transform.localPosition = new Vector3(-2, 448, 0);
			}
		}
	}

	/// <summary>
	/// Shows the alliance card from m_alliance_info. Several labels go through DocmData.GetEscLabel
	/// with "&amp;"-joined parameters, such as short name and name, or member count and limit.
	/// Invite mails hide the text box and the alliance button and show the valid or invalid accept
	/// state from m_is_available. Other alliance mails hide the accept state and lay out the
	/// message below the card. The normal background is always hidden here.
	/// </summary>
	private void SetAlForeignMail()
	{
		AllianceInfo alliance_info = new AllianceInfo();
		alliance_info = m_mail_detail.m_alliance_info;

		mail_status_tab_group.SetTab(m_ui_container["alliance_foreign_status_root"].transform);
		m_ui_container["mail_detail_page"]["normal_bg"].active = false;
		m_ui_container["alliance_info_root"]["alliance_icon"].icon = alliance_info.m_icon_name;
		m_ui_container["alliance_info_root"]["title"].text = DocmData.GetEscLabel(76, alliance_info.m_short_name + "&" + alliance_info.m_name);
		m_ui_container["alliance_info_root"]["chancellor_lb"].text = DocmData.GetEscLabel(46058, alliance_info.m_chancellor);
		m_ui_container["alliance_info_root"]["language_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 11);
		m_ui_container["alliance_info_root"]["language_icon"].limit_tex_size = 35;
		m_ui_container["alliance_info_root"]["language_desc"].text = alliance_info.m_language;
		m_ui_container["alliance_info_root"]["alliance_member_lb"].text = DocmData.GetEscLabel(8, alliance_info.m_member_num + "&" + alliance_info.m_member_limit);
		m_ui_container["alliance_info_root"]["alliance_member_icon"].icon = DataUtil.GetIconName(88, 8);
		m_ui_container["alliance_info_root"]["alliance_force_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 67);
		m_ui_container["alliance_info_root"]["alliance_force_icon"].limit_tex_size = 56;
		m_ui_container["alliance_info_root"]["alliance_force_lb"].text = Util.LongValueToCommaString(alliance_info.m_force);
		m_ui_container["alliance_info_root"]["alliance_gift_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 60);
		m_ui_container["alliance_info_root"]["alliance_gift_icon"].limit_tex_size = 56;
		m_ui_container["alliance_info_root"]["alliance_gift_lb"].text = DocmData.GetEscLabel(46063, alliance_info.m_gift_point.ToString());
		AllianceModel.SetAllianceStar(m_ui_container["alliance_info_root"]["alliance_level_root"].transform, alliance_info.m_al_star);
		m_ui_container["alliance_info_root"]["rank_lb"].text = DocmData.GetEscLabel(46059, alliance_info.m_force_rank.ToString());
		m_ui_container["alliance_info_root"]["troop_kill_rank_lb"].text = DocmData.GetEscLabel(46060, alliance_info.m_troop_kill_rank.ToString());

		// Invite mails carry no message body, only the card and an accept state.
		if (m_mail_detail.m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_ALLIANCE_INVITE)
		{
			m_ui_container["alliance_foreign_status_root"]["text_box"].active = false;
			m_ui_container["alliance_foreign_status_root"]["alliance_btn"].active = false;
			if (m_mail_detail.m_is_available)
			{
				m_invite_mail_invalid_status_tab_group.SetTab(m_ui_container["mail_detail_page"]["accept_status_root"]["valid_status"].transform);
			}
			else
			{
				m_invite_mail_invalid_status_tab_group.SetTab(m_ui_container["mail_detail_page"]["accept_status_root"]["invalid_status"].transform);
			}
		}
		else
		{
			m_ui_container["alliance_foreign_status_root"]["accept_status_root"].active = false;

			m_ui_container["alliance_foreign_status_root"]["mail_detail_text"].text = m_mail_detail.m_content;
			// The text background is sized to the text plus 70 before the card, text box and
			// button are chained 10 and 25 apart.
			UiUtil.SetBackgroundHeight(m_ui_container["alliance_foreign_status_root"]["text_box"]["mail_detail_text"].transform, m_ui_container["alliance_foreign_status_root"]["text_box"]["bg"].transform, 70);
			UiUtil.SetWidgetUpDown(m_ui_container["alliance_info_root"].transform, m_ui_container["alliance_foreign_status_root"]["text_box"].transform, 10, true);
			UiUtil.SetWidgetUpDown(m_ui_container["alliance_info_root"].transform, m_ui_container["alliance_foreign_status_root"]["text_box"]["mail_detail_text"].transform, 25, true);
			UiUtil.SetWidgetUpDown(m_ui_container["alliance_foreign_status_root"]["text_box"].transform, m_ui_container["alliance_btn"].transform, 10, true);
		}
	}

	/// <summary>
	/// Replaces m_player_mail with the map's player_mail and shows the block background that
	/// matches its flag.
	/// </summary>
	public void view_playerinfo_callback(Hashtable map)
	{
		m_player_mail = (PlayerMail)map["player_mail"];
		if (m_player_mail.m_block)
		{
			m_ui_container["block_btn"]["not_block_bg"].active = false;
			m_ui_container["block_btn"]["have_block_bg"].active = true;
		}
		else
		{
			m_ui_container["block_btn"]["not_block_bg"].active = true;
			m_ui_container["block_btn"]["have_block_bg"].active = false;
		}
	}

	/// <summary>
	/// Flips the local block flag and swaps the two block backgrounds; nothing is sent from this
	/// method.
	/// </summary>
	public void view_block_btn(Hashtable map)
	{
		if (m_player_mail.m_block)
		{
			m_player_mail.m_block = false;
			m_ui_container["block_btn"]["not_block_bg"].active = true;
			m_ui_container["block_btn"]["have_block_bg"].active = false;
		}
		else
		{
			m_player_mail.m_block = true;
			m_ui_container["block_btn"]["not_block_bg"].active = false;
			m_ui_container["block_btn"]["have_block_bg"].active = true;
		}
	}

	/// <summary>
	/// Inverts the block flag and backgrounds exactly as view_block_btn does, so each call flips
	/// the current state.
	/// </summary>
	public void view_block_btn_callback(Hashtable map)
	{
		if (m_player_mail.m_block)
		{
			m_player_mail.m_block = false;
			m_ui_container["block_btn"]["not_block_bg"].active = true;
			m_ui_container["block_btn"]["have_block_bg"].active = false;
		}
		else
		{
			m_player_mail.m_block = true;
			m_ui_container["block_btn"]["not_block_bg"].active = false;
			m_ui_container["block_btn"]["have_block_bg"].active = true;
		}
	}

	/// <summary>
	/// Flips the star on the detail mail and shows the matching background; only the local copy
	/// changes.
	/// </summary>
	void view_mark_btn(Hashtable map)
	{
		m_mail_detail.m_star = !m_mail_detail.m_star;
		if (m_mail_detail.m_star)
		{
			mark_status_tab_group.SetTab(m_ui_container["mark_select_bg"].transform);
			m_ui_container["mark_select_bg"].active = true;
			m_ui_container["mark_unselect_bg"].active = false;
		}
		else
		{
			mark_status_tab_group.SetTab(m_ui_container["mark_unselect_bg"].transform);
			m_ui_container["mark_select_bg"].active = false;
			m_ui_container["mark_unselect_bg"].active = true;
		}
	}

	/// <summary>
	/// A collect press replaces the button with a loading widget; view_reset_btn later removes it.
	/// </summary>
	void view_collect_btn(Hashtable map)
	{
		SetBtnGrayRequest(map);
	}

	/// <summary>
	/// After a successful collect, shows the collected layout. Jump mails get the jump label again,
	/// because the tab switch shows a different jump_btn node.
	/// </summary>
	void view_success_callback(Hashtable hash_param)
	{
		if (m_mail_detail.m_can_jump)
		{
			Transform cur_trans = m_ui_container["other_status_root"]["have_no_collect_and_jump_status"].transform;
			m_ui_container["other_status_root"]["have_no_collect_and_jump_status"].SetTab();
			SetJumpBtnLabel(cur_trans);
		}
		else
		{
			m_ui_container["other_status_root"]["have_no_collect_status"].SetTab();
		}
	}

	/// <summary>
	/// Hides the pressed button from map["button"] and loads a loading widget in its parent, at the
	/// button's local position and sized from its widget bounds. The previous widget is destroyed
	/// before the new one is stored, so at most one exists.
	/// </summary>
	private void SetBtnGrayRequest(Hashtable map)
	{
		Transform cur_btn = (Transform)map["button"];
		Bounds item_bundle = NGUIMath.CalculateRelativeWidgetBounds(cur_btn);
		m_ui_container[cur_btn].active = false;
		GameObject wead_load = UiUtil.LoadWeadLoad(m_ui_container[cur_btn].parent, cur_btn.localPosition, item_bundle);
		CleanLoadAnim();
		m_load_anim = wead_load;
	}

	/// <summary>
	/// Ends a request. For MAIL_DETAIL_COLLECT it restores every grayed RestoreGrayColor; for any
	/// type it removes the loading widget. The map must hold a SeqType under type.
	/// </summary>
	IEnumerator view_reset_btn(Hashtable map)
	{
		SeqType type = (SeqType)map["type"];
		if (type.m_type == BUTTON_TYPE.MAIL_DETAIL_COLLECT)
		{
			RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
			foreach (RestoreGrayColor gray in grays)
			{
				gray.Reset();
			}
		}
		CleanLoadAnim();
		yield break;
	}

	/// <summary>
	/// DestroyImmediate removes the widget within the same frame. A destroyed Unity object compares
	/// equal to null afterwards, so repeated calls do nothing.
	/// </summary>
	private void CleanLoadAnim()
	{
		if (m_load_anim != null)
		{
			UnityEngine.Object.DestroyImmediate(m_load_anim);
		}
	}

	/// <summary>
	/// Parses detail_mail_list into m_player_mail, creates one item per message, fills each with
	/// SetItemValue and stacks it 20 below the one before. re_pos, which defaults to true, scrolls
	/// to the first item; delete_refresh clamps the camera to the list bounds. The list must hold
	/// at least one message, since element 0 is read for scrolling and for the page type.
	/// </summary>
	private void SetPlayerMailList(Hashtable map)
	{
		bool delete_refresh = false;
		if (map.ContainsKey("delete_refresh"))
		{
			delete_refresh = (bool)map["delete_refresh"];
		}
		m_detail_mail_list = (DetailMailList)map["detail_mail_list"];
		m_player_mail = MailModel.ParsePlayerMail(m_detail_mail_list);

		List<MailChat> mail_list = new List<MailChat>();
		mail_list = m_player_mail.m_mail_detail_list;

		bool post_process = true;
		if (map.ContainsKey("re_pos"))
		{
			post_process = (bool)map["re_pos"];
		}

		// post_process is passed to the pool as well as being used for the scroll below.
		m_player_mail_list.GopInstantiate(mail_list.Count, ref mc_tran_list, post_process);

		Camera panelCamera = m_ui_container["mail_list_panel"].transform.GetComponentInChildren<Camera>();
		// The drag hook is set on every rebuild, so dragging hides any popup that is open.
		panelCamera.GetComponent<UIDraggableCamera>().onDrag = this.OnPlayerMailDragCallBack;

		for (int i = 0; i < mail_list.Count; i++)
		{
			// Item i is filled before it is placed, and item i-1 already has its final height, so
			// the 20 gap is measured from real sizes.
			SetItemValue(mc_tran_list[i], i);
			if (i > 0)
			{
				UiUtil.SetWidgetUpDown(mc_tran_list[i], mc_tran_list[i - 1], 20, false);
			}
		}

		if (post_process)
		{
			Transform first_tran = mc_tran_list[0];

			m_player_mail_list.LookAtVertical(first_tran);
		}

		if (delete_refresh)
		{
			m_player_mail_list.ConstrainToBounds();
		}

		if (m_player_mail.m_star)
		{
			m_ui_container["mail_mark_btn"]["mark_unselect_bg"].active = false;
			m_ui_container["mail_mark_btn"]["mark_select_bg"].active = true;
		}
		else
		{
			m_ui_container["mail_mark_btn"]["mark_unselect_bg"].active = true;
			m_ui_container["mail_mark_btn"]["mark_select_bg"].active = false;
		}

		// User messages get the plain footer and a fixed title; player mails get the block footer,
		// the current block state and the other player's name as title.
		if (m_detail_mail_list.m_mail_detail_list[0].m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_USER_MESSAGE)
		{
			m_ui_container["player_mail_page"]["footer"]["block_status"].active = false;
			m_ui_container["player_mail_page"]["footer"]["normal_status"].active = true;
			m_ui_container["player_mail_page"]["mail_page_title"].text = DocmData.GetLabel(63022);
		}
		else
		{
			m_ui_container["player_mail_page"]["footer"]["block_status"].active = true;
			m_ui_container["player_mail_page"]["footer"]["normal_status"].active = false;
			if (m_player_mail.m_block)
			{
				m_ui_container["block_btn"]["not_block_bg"].active = false;
				m_ui_container["block_btn"]["have_block_bg"].active = true;
			}
			else
			{
				m_ui_container["block_btn"]["not_block_bg"].active = true;
				m_ui_container["block_btn"]["have_block_bg"].active = false;
			}

			m_ui_container["player_mail_page"]["mail_page_title"].text = m_player_mail.m_playname;
		}

	}

	/// <summary>
	/// Fills conversation item idx from m_player_mail. It picks the self or others layout, a gift
	/// or text bubble, titles, translation and bubble size, then fits the BoxCollider. Here
	/// sendself is 0 when the current user sent the message and 1 otherwise; that value goes into
	/// the item name and the click handler reads it back.
	/// </summary>
	private void SetItemValue(Transform tran, int idx)
	{
		TabGroup message_status_tab_group = new TabGroup();
		UITransform item_transform = m_ui_container[tran];
		message_status_tab_group.AddTab(item_transform["others_status_root"].transform);
		message_status_tab_group.AddTab(item_transform["self_status_root"].transform);

		MailChat cur_mail_chat = new MailChat();
		cur_mail_chat = m_player_mail.m_mail_detail_list[idx];

		string tab_string = string.Empty;
		int sendself = 0;
		if (cur_mail_chat.m_sendself)
		{
			message_status_tab_group.SetTab(item_transform["self_status_root"].transform);
			item_transform = item_transform["self_status_root"];
		}
		else
		{
			message_status_tab_group.SetTab(item_transform["others_status_root"].transform);
			item_transform = item_transform["others_status_root"];
			sendself = 1;
		}

		// Prepending keeps the newest index, mail id and sendself at the front of the name, where
		// handlers read them by position 0, 1 and 2 through Util.GetParamList.
		tran.name = Util.AddParam(idx) + Util.AddParam(cur_mail_chat.m_id) + Util.AddParam(sendself) + tran.name;

		item_transform["click_status"].active = false;
		item_transform["time_desc"].text = Util.SecToYMDHMS((int)cur_mail_chat.m_time);
		// Gift items: picked gifts show an opened line naming the receiver for own messages or the
		// sender for received ones. Other gifts show the item name, icon and one of four labels
		// chosen by sender side and collected state.
		if (GiftModel.IsGift(cur_mail_chat))
		{
			item_transform["mask_root"].active = false;
			tab_string = "gift_root";
			if (cur_mail_chat.m_is_pick_type)
			{
				item_transform["gift_root"]["gift_give_status"].active = false;
				item_transform["player_icon"].active = false;
				item_transform["gift_root"]["gift_open_root"].active = true;
				
				if (sendself == 0)
				{
					item_transform["gift_root"]["gift_open_root"]["open_desc"].text = DocmData.GetEscLabel(66010, cur_mail_chat.m_to);
				}
				else
				{
					item_transform["gift_root"]["gift_open_root"]["open_desc"].text = DocmData.GetEscLabel(66011, cur_mail_chat.m_from);
				}

				// The background is made 45 wider than the open_desc label and keeps its own
				// height.
				Vector2 lb_size = item_transform["gift_root"]["gift_open_root"]["open_desc"].widget_size;
				Vector2 bg_size = new Vector2(lb_size.x + 45, item_transform["gift_root"]["gift_open_root"]["bg_sp"].widget_size.y);
				item_transform["gift_root"]["gift_open_root"]["bg_sp"].widget_size = bg_size;
			}
			else
			{
				item_transform["gift_root"]["gift_give_status"].active = true;
				item_transform["gift_root"]["gift_open_root"].active = false;
				item_transform["gift_root"]["gift_give_status"]["gift_name_desc"].text = ItemModel.GetItemById(cur_mail_chat.m_gift_id).m_name;
				item_transform["gift_root"]["gift_give_status"]["gift_icon"].icon = cur_mail_chat.m_gift_icon;
				item_transform["gift_root"]["gift_give_status"]["gift_mask"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 62);

				if (sendself == 1)
				{
					if (cur_mail_chat.m_is_gift_collect)
					{
						item_transform["gift_root"]["gift_give_status"]["gift_lb"].text = DocmData.GetLabel(66009);
					}
					else
					{
						item_transform["gift_root"]["gift_give_status"]["gift_lb"].text = DocmData.GetLabel(66008);
					}
				}
				else
				{
					if (cur_mail_chat.m_is_gift_collect)
					{
						item_transform["gift_root"]["gift_give_status"]["gift_lb"].text = DocmData.GetLabel(66040);
					}
					else
					{
						item_transform["gift_root"]["gift_give_status"]["gift_lb"].text = DocmData.GetLabel(66039);
					}
				}
			}
		}
		else
		{

			item_transform["mask_root"].active = true;
			item_transform["gift_root"].active = false;
			tab_string = "mask_root";
		}


		bool show_translate = false;

		// Only messages from the other player can be translated; own messages always show the
		// original. Titles come from the other player for received messages and from the current
		// user for own ones. Picked gifts skip titles, and then the bubble is reset to the origin.
		if (!cur_mail_chat.m_sendself)
		{ 
			int player_id = (int)MailModel.GetOtherPlayerId(m_player_mail.m_player_id);
			List<Title> user_title = ManorModel.GetUserOwnTitle(player_id, true);
			if (user_title.Count > 0 && !cur_mail_chat.m_is_pick_type)
			{
				item_transform["title_root"].active = true;
				// The title sits above the bubble with an offset of -17.
				UiUtil.SetWidgetUpDown(item_transform["title_root"].transform, item_transform[tab_string].transform, -17, true);
				UiUtil.SetTitle(item_transform["title_root"].transform, user_title, cur_mail_chat.m_sendself);
			}
			else
			{
				item_transform["title_root"].active = false;
				item_transform[tab_string].transform.localPosition = Vector3.zero;
			}

			// show_translate true here means translation does not apply; false lets the translate
			// label and button be anchored inside the bubble below.
			if (string.IsNullOrEmpty(cur_mail_chat.m_translate_content) ||
			   cur_mail_chat.m_translate_content == cur_mail_chat.m_content ||
				cur_mail_chat.m_raw_language == UserData.GetLanguageId() )
			{
                item_transform["translate_desc"].active = false;
				show_translate = true;
                item_transform["msg_desc"].text = cur_mail_chat.m_content;
			}
			else
			{
				if (m_translate_turn_on)
				{
					if (!m_no_translate_table.ContainsKey(cur_mail_chat.m_id))
					{
                        item_transform["msg_desc"].text = cur_mail_chat.m_translate_content;
                        item_transform["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(cur_mail_chat.m_raw_language));
					}
					else
					{
                        item_transform["msg_desc"].text = cur_mail_chat.m_content;
                        item_transform["translate_desc"].text = DocmData.GetLabel(28311);
					}
				}
				else
				{
					if (m_no_translate_table.ContainsKey(cur_mail_chat.m_id))
					{
                        item_transform["msg_desc"].text = cur_mail_chat.m_translate_content;
                        item_transform["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(cur_mail_chat.m_raw_language));
					}
					else
					{
                        item_transform["msg_desc"].text = cur_mail_chat.m_content;
                        item_transform["translate_desc"].text = DocmData.GetLabel(28311);
					}
				}
			}
		}
		else
		{
			List<Title> user_title = ManorModel.GetUserOwnTitle(UserData.GetUserId(), false);
			if (user_title.Count > 0 && !cur_mail_chat.m_is_pick_type)
			{
				item_transform["title_root"].active = true;
				UiUtil.SetWidgetUpDown(item_transform["title_root"].transform, item_transform[tab_string].transform, -17, true);
				UiUtil.SetTitle(item_transform["title_root"].transform, user_title, cur_mail_chat.m_sendself);
			}
			else
			{
				item_transform["title_root"].active = false;
				item_transform[tab_string].transform.localPosition = Vector3.zero;
			}
			item_transform["msg_desc"].text = cur_mail_chat.m_content;
			show_translate = true;
		}

		item_transform["player_icon"].icon = cur_mail_chat.m_from_icon;
		item_transform["player_icon"].limit_tex_size = 92;

		// Player mail pages, and own messages on any page, use mask. Its height is the text height
		// plus 72, with a floor: text 10 high gives 82, which is under 88 and becomes 100, while
		// text 40 high gives 112 and is kept.
		if (m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_MAIL || sendself == 0)
		{
			item_transform["mask"].SetTab();
			item_transform["mask"].active = false;

			Bounds lb_bound = NGUIMath.CalculateRelativeWidgetBounds(item_transform["msg_desc"].transform);
			item_transform["mask"].active = true;

			// The top bound widget is placed 10 below the time label before the bubble is resized.
			UiUtil.SetWidgetUpDown(item_transform["size_bound_widget_top"].transform, item_transform["time_desc"].transform, 10, true);

			item_transform["mask"].tex_size = new Vector2(item_transform["mask"].tex_size.x, lb_bound.size.y + 72);
			if (item_transform["mask"].tex_size.y < 88)
			{
				item_transform["mask"].tex_size = new Vector2(item_transform["mask"].tex_size.x, 100);
			}

			if (!show_translate)
			{
                UiUtil.SetWidgetInternalAnchor(item_transform["mask"].transform, item_transform["translate_desc"].transform, 70.0f, 16.0f, UIWidget.Pivot.BottomRight);
				UiUtil.SetWidgetInternalAnchor(item_transform["mask"].transform, item_transform["item_translate_btn"].transform, 17.0f, 14.0f, UIWidget.Pivot.BottomRight);
			}
			else if (sendself == 1)
			{
				item_transform["item_translate_btn"].active = false; 
			}

			// The collider spans the full item height and is 510 wide. It is shifted toward the
			// bubble's side: 17 for gifts and 66 for text, negative for own messages.
			Bounds item_bundle = NGUIMath.CalculateRelativeWidgetBounds(tran);
			BoxCollider bc = tran.GetComponent<BoxCollider>();
			if (GiftModel.IsGift(cur_mail_chat))
			{
				if (sendself == 0)
				{
					bc.center = new Vector3(-17, item_bundle.center.y, 0);
				}
				else
				{
					bc.center = new Vector3(17, item_bundle.center.y, 0);
				}
			}
			else
			{
				if (sendself == 0)
				{
					bc.center = new Vector3(-66, item_bundle.center.y, 0);
				}
				else
				{
					bc.center = new Vector3(66, item_bundle.center.y, 0);
				}
			}

			bc.size = new Vector3(510, item_bundle.size.y, 0);
		}
		else if (m_display_type == (int)CHAT_MAIL_DISPLAY_TYPE.MAIL_DISPLAY_TYPE_USER_MESSAGE && sendself == 1)
		{
			item_transform["support_mask"].SetTab();
			item_transform["support_mask"].active = false;

			Bounds lb_bound = NGUIMath.CalculateRelativeWidgetBounds(item_transform["msg_desc"].transform);
			item_transform["support_mask"].active = true;

			UiUtil.SetWidgetUpDown(item_transform["size_bound_widget_top"].transform, item_transform["time_desc"].transform, 10, true);

			item_transform["support_mask"].tex_size = new Vector2(item_transform["support_mask"].tex_size.x, lb_bound.size.y + 40);
			if (item_transform["support_mask"].tex_size.y < 88)
			{
				item_transform["support_mask"].tex_size = new Vector2(item_transform["support_mask"].tex_size.x, 88);
			}

			if (!show_translate)
			{
				UiUtil.SetWidgetInternalAnchor(item_transform["support_mask"].transform, item_transform["translate_desc"].transform, 50.0f, 7.0f, UIWidget.Pivot.BottomRight);
				UiUtil.SetWidgetInternalAnchor(item_transform["support_mask"].transform, item_transform["item_translate_btn"].transform, 12.0f, 2.0f, UIWidget.Pivot.BottomRight);
			}
			else
			{
				item_transform["item_translate_btn"].active = false; 
			}

			Bounds item_bundle = NGUIMath.CalculateRelativeWidgetBounds(tran);
			BoxCollider bc = tran.GetComponent<BoxCollider>();
			if (sendself == 0)
			{
				bc.center = new Vector3(-66, item_bundle.center.y, 0);
			}
			else
			{
				bc.center = new Vector3(66, item_bundle.center.y, 0);
			}

			bc.size = new Vector3(510, item_bundle.size.y, 0);
		}
	}

	/// <summary>
	/// Moves the conversation camera after an item click. With no popup open, clicking the last
	/// item nudges the camera down 30 local units. With a popup open, the camera rises by however
	/// far the item's mark node sits above the view center. Example: a list from y 1 to y -1 has
	/// height 2; with the camera at y 0.5 the center is 1.5, so a mark at 1.8 moves the camera to
	/// 0.8. Marks at or below the center leave it alone.
	/// </summary>
	public void SetCameraPos(Transform mark_root)
	{
		Camera panelCamera = m_ui_container["mail_list_panel"].transform.GetComponentInChildren<Camera>();

		if (!m_ui_container[mark_root]["self_status_root"]["click_status"].active &&
			!m_ui_container[mark_root]["others_status_root"]["click_status"].active)
		{
			List<string> param_list = Util.GetParamList(mark_root.name);
			// The index is the first name parameter written by SetItemValue.
			int index = int.Parse(param_list[0]);

			if (index == (int)m_detail_mail_list.m_mail_detail_list.Count - 1)
			{
				panelCamera.transform.localPosition = new Vector3(panelCamera.transform.localPosition.x,
												panelCamera.transform.localPosition.y - 30,
												panelCamera.transform.localPosition.z);
			}
			return;
		}

		Vector3 camera_pos = panelCamera.transform.position;
		Vector3 top_pos = m_ui_container["mail_list_panel"]["top_left"].transform.position;
		Vector3 bottom_pos = m_ui_container["mail_list_panel"]["bottom_right"].transform.position;

		float height = Mathf.Abs(top_pos.y - bottom_pos.y);
		float camera_center = height / 2 + camera_pos.y;

		Transform mask_bg = m_ui_container[mark_root]["mark"].transform;
		{
			Vector3 mask_pos = mask_bg.position;
			if (mask_pos.y > camera_center)
			{
				Vector3 new_camera_pos = new Vector3(camera_pos.x, camera_pos.y + (mask_bg.position.y - camera_center), camera_pos.z);
				StartCoroutine(RealSetCamera(panelCamera.transform, new_camera_pos));
			}
		}
	}

	/// <summary>
	/// Recalculates the drag bounds and springs toward the target. At the end of the frame it snaps
	/// to the target exactly, so the final position does not depend on the spring.
	/// </summary>
	private IEnumerator RealSetCamera(Transform cam_trans, Vector3 camera_pos)
	{
		cam_trans.GetComponent<UIDraggableCamera>().CalculateBounds();
		SpringPosition.BeginImmediately(cam_trans.gameObject, camera_pos, true);
		yield return new WaitForEndOfFrame();
		cam_trans.position = new Vector3(camera_pos.x, camera_pos.y, camera_pos.z);
	}

	/// <summary>
	/// Drag hook: hides the popup on either side of the item clicked last.
	/// </summary>
	public void OnPlayerMailDragCallBack()
	{
		if (m_last_click_tran != null)
		{
			if (m_ui_container[m_last_click_tran]["others_status_root"]["click_status"].active)
			{
				m_ui_container[m_last_click_tran]["others_status_root"]["click_status"].active = false;
			}
			if (m_ui_container[m_last_click_tran]["self_status_root"]["click_status"].active)
			{
				m_ui_container[m_last_click_tran]["self_status_root"]["click_status"].active = false;
			}
		}
	}

	/// <summary>
	/// Scans the conversation for mail_id and returns true with mail_chat set from the first
	/// matching entry that is a gift. Matching non-gifts are skipped. When it returns false,
	/// mail_chat is left as it was.
	/// </summary>
	private bool IsMailItemGift(int mail_id, ref MailChat mail_chat)
	{
		for (int i = 0; i < m_player_mail.m_mail_detail_list.Count; i++)
		{
			if (m_player_mail.m_mail_detail_list[i].m_id != mail_id)
			{
				continue;
			}
			if (GiftModel.IsGift(m_player_mail.m_mail_detail_list[i]))
			{
				mail_chat = m_player_mail.m_mail_detail_list[i];
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Marks the chat collected and puts it in place of the cached entry with the same id and gift
	/// id, at the same index. If no entry matches, the list is unchanged.
	/// </summary>
	private void SetGiftCollected(MailChat chat)
	{
		chat.m_is_gift_collect = true;
		for (int i = 0; i < m_player_mail.m_mail_detail_list.Count; i++)
		{
			MailChat cache_chat = m_player_mail.m_mail_detail_list[i];
			if (cache_chat.m_id == chat.m_id)
			{
				if (m_player_mail.m_mail_detail_list[i].m_gift_id == chat.m_gift_id)
				{
					// remember delete before insert
					m_player_mail.m_mail_detail_list.RemoveAt(i);
					m_player_mail.m_mail_detail_list.Insert(i, chat);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Runs for the action named in m_callback. It records the collected state locally, notifies
	/// MailDetail with a null map, then opens the gift result with the same map.
	/// </summary>
	IEnumerator view_gift_open_btn_callback(Hashtable map)
	{
		Transform cur_tran = (Transform)map["cur_btn"];
		
		MailChat chat = new MailChat();
		chat = (MailChat)map["gift"];

		SetGiftCollected(chat);

		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_gift_open_call_back"), null); 
		
		MsgManager.Broadcast(MsgHelper.Action("GiftOpenSuc", "action_open"), map);
		yield break;
	}

	/// <summary>
	/// click item to open 
	/// </summary>
	public IEnumerator view__d__d__d_mail_list_item(Hashtable hash_param)
	{
		// last_click_transform is the item clicked before this one, or null; item_click_transform
		// is the item clicked now.
		Transform tran = (Transform)hash_param["last_click_transform"];
		Transform btn_tran = (Transform)hash_param["item_click_transform"];
		m_last_click_tran = btn_tran;
		int sendself = 0;

		int mail_id = -1;
		MailChat chat = new MailChat();
		bool is_gift = false;
		List<string> param = Util.GetParamList(btn_tran.name);

		// The item name needs more than two parameters; otherwise mail_id stays -1 and the item is
		// handled as text.
		if (param.Count > 2)
		{
			int.TryParse(param[1], out mail_id);
			is_gift = IsMailItemGift(mail_id, ref chat);
		}

		// Only unpicked gifts react. Own gifts (sendself 0) and received gifts already collected
		// open the result view directly. Uncollected received gifts first play the gift animation,
		// which is given the callback action name.
		if (is_gift)
		{
			if (!chat.m_is_pick_type)
			{
				int.TryParse(param[2], out sendself);
				Hashtable map = new Hashtable();
				map.Add("gift", chat);
				map.Add("is_self", sendself);
				map.Add("cur_btn", btn_tran);

				if (sendself == 0)
				{
					MsgManager.Broadcast(MsgHelper.Action("GiftOpenSuc", "action_open"), map);
				}
				else
				{
					if (!chat.m_is_gift_collect)
					{
						m_callback = "action_gift_open_btn_callback";
						map.Add("callback", m_callback);
						MsgManager.Broadcast(MsgHelper.Action("GiftAnim", "action_open"), map);
					}
					else
					{
						MsgManager.Broadcast(MsgHelper.Action("GiftOpenSuc", "action_open"), map);
					}
				}
			}
		}
		else
		{
			// Text items toggle their popup. With no earlier click, or a repeat click on the same
			// item, the popup flips. On a different item, the earlier item's popup is closed first
			// and then the new one is set. sendself 0 uses self_status_root; any other value uses
			// others_status_root.
			if (tran == null)
			{
				param = Util.GetParamList(btn_tran.name);
				if (param.Count > 2)
				{
					int.TryParse(param[2], out sendself);
					if (sendself == 0)
					{
						m_ui_container[btn_tran]["self_status_root"]["click_status"].active = !m_ui_container[btn_tran]["self_status_root"]["click_status"].active;
					}
					else
					{
						m_ui_container[btn_tran]["others_status_root"]["click_status"].active = !m_ui_container[btn_tran]["others_status_root"]["click_status"].active;
					}
				}
			}
			else if (btn_tran.name.Equals(tran.name))
			{
				param = Util.GetParamList(btn_tran.name);
				if (param.Count > 2)
				{
					int.TryParse(param[2], out sendself);
					if (sendself == 0)
					{
						m_ui_container[btn_tran]["self_status_root"]["click_status"].active = !m_ui_container[btn_tran]["self_status_root"]["click_status"].active;
					}
					else
					{
						m_ui_container[btn_tran]["others_status_root"]["click_status"].active = !m_ui_container[btn_tran]["others_status_root"]["click_status"].active;
					}
				}
			}
			else
			{
				param = Util.GetParamList(tran.name);
				if (param.Count > 2)
				{
					int.TryParse(param[2], out sendself);
					if (sendself == 0)
					{
						m_ui_container[tran]["self_status_root"]["click_status"].active = false;
					}
					else
					{
						m_ui_container[tran]["others_status_root"]["click_status"].active = false;
					}
				}
				param = Util.GetParamList(btn_tran.name);
				if (param.Count > 2)
				{
					int.TryParse(param[2], out sendself);
					if (sendself == 0)
					{
						m_ui_container[btn_tran]["self_status_root"]["click_status"].active = !m_ui_container[btn_tran]["click_status"].active;
					}
					else
					{
						m_ui_container[btn_tran]["others_status_root"]["click_status"].active = !m_ui_container[btn_tran]["click_status"].active;
					}
				}
			}
			// For received text messages, the popup's translate button is shown only when the
			// item's translation label is active.
			if (sendself != 0 && !is_gift)
			{
				m_ui_container[btn_tran]["others_status_root"]["item_translate_btn"].active = m_ui_container[btn_tran]["translate_desc"].active;
			}
		}

		// Bounds are recomputed after this frame's toggles, then the camera may move to show the
		// opened popup.
		UIDraggableCamera ui_dc = m_ui_container["mail_list_panel"]["mail_list_panel_scroll_camera"].draggableCamera;
		StartCoroutine(Constrain(ui_dc));
		SetCameraPos(btn_tran);

		yield break;
	}

	/// <summary>
	/// Waits until the end of the frame before recalculating bounds, so items toggled or resized
	/// this frame are counted. immediate is passed through to ConstrainToBounds.
	/// </summary>
	private IEnumerator Constrain(UIDraggableCamera ui_dc, bool immediate = false)
	{
		yield return new WaitForEndOfFrame();

		ui_dc.CalculateBounds();
		ui_dc.ConstrainToBounds(immediate);
	}

	/// <summary>
	/// Flips the star on the conversation and swaps its mark backgrounds; only the local copy
	/// changes.
	/// </summary>
	public IEnumerator view_mail_mark_btn(Hashtable hash_param)
	{
		if (m_player_mail.m_star)
		{
			m_player_mail.m_star = false;
			m_ui_container["mail_mark_btn"]["mark_unselect_bg"].active = true;
			m_ui_container["mail_mark_btn"]["mark_select_bg"].active = false;
		}
		else
		{
			m_player_mail.m_star = true;
			m_ui_container["mail_mark_btn"]["mark_unselect_bg"].active = false;
			m_ui_container["mail_mark_btn"]["mark_select_bg"].active = true;
		}
		yield break;
	}

	/// <summary>
	/// Broadcasts action_add_more_mail_item with an empty map whenever the list is dragged to its
	/// top.
	/// </summary>
	public static void AddMoreMailItem()
	{
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_add_more_mail_item"), new Hashtable());
	}

	/// <summary>
	/// Rebuilds the list only when refresh_flag is true. The map must then also carry
	/// detail_mail_list, and any re_pos or delete_refresh keys work as in SetPlayerMailList.
	/// </summary>
	private void view_add_more_mail_item(Hashtable map)
	{
		bool refresh_flag = (bool)map["refresh_flag"];
		if (refresh_flag)
		{
			SetPlayerMailList(map);
		}
	}

	/// <summary>
	/// Reverses the open tween and forgets every per-mail translation toggle, so the next opening
	/// starts from the global setting.
	/// </summary>
	public override IEnumerator view_close(Hashtable map)
	{
		m_play_tween.Play(false);
		m_no_translate_table.Clear();
		yield break;
	}

	/// <summary>
	/// Flips one mail id in m_no_translate_table and redraws the conversation page with re_pos
	/// false, so the list keeps its scroll position. mail_id must be a boxed long.
	/// </summary>
	private IEnumerator view_item_translate_btn(Hashtable map)
	{
		long mail_id = (long)map["mail_id"];

		if (m_no_translate_table.ContainsKey(mail_id))
		{
			m_no_translate_table.Remove(mail_id);
		}
		else
		{
			m_no_translate_table.Add(mail_id, string.Empty);
		}

		Hashtable hash_param = new Hashtable();
		hash_param.Add("re_pos", false);
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_player_mail_page"), hash_param);
		yield break;
	}

	/// <summary>
	/// Flips the id the same way, then hands it to the MailListInfo action with re_pos false.
	/// </summary>
	private IEnumerator view_translate_btn(Hashtable map)
	{
		long mail_id = (long)map["mail_id"];

		if (m_no_translate_table.ContainsKey(mail_id))
		{
			m_no_translate_table.Remove(mail_id);
		}
		else
		{
			m_no_translate_table.Add(mail_id, string.Empty);
		}

		Hashtable hash_param = new Hashtable();
		hash_param.Add("re_pos", false);
		hash_param.Add("mail_id", mail_id);
		MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action__d__d_mail_list_item"), hash_param);
		yield break;
	}

	/// <summary>
	/// Fills the ordinary brief and looks event_id up in EventModel's brief list. When no entry
	/// matches, the id stays at the -1 sentinel: no_event_status is shown and the event is marked
	/// inactive. When it matches, end_status shows the seconds left, end time minus game time; for
	/// example an end of 1,000,360 at game time 1,000,000 leaves 360. The countdown restarts in
	/// both cases.
	/// </summary>
	private void SetEventBriefItemValue(long event_id)
	{
		m_event_transform = m_ui_container["mail_detail_page"]["event_brief_root"].transform;
		m_ui_container["mail_detail_page"]["event_brief_root"]["event_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EVENT_TYPE, m_mail_detail.m_event_type);
		m_ui_container["mail_detail_page"]["event_brief_root"]["difficulty_desc"].text = MailModel.GetEventTypeTitle(m_mail_detail.m_event_type);
		m_ui_container["mail_detail_page"]["event_brief_root"]["point_desc"].text = Util.LongValueToCommaString(m_mail_detail.m_points);
		List<EventBrief> event_list_detail = EventModel.GetEventBriefList();

		EventBrief cur_event = new EventBrief();
		cur_event.m_id = -1;
		for (int i = 0; i < event_list_detail.Count; i++)
		{
			if (event_list_detail[i].m_id != event_id)
			{
				continue;
			}
			cur_event = event_list_detail[i];
			break;
		}

		if (cur_event.m_id == -1)
		{
			m_is_event_active = false;
			CancelInvoke("UpdateEventBriefTime");
			m_ui_container["mail_detail_page"]["event_brief_root"]["no_event_status"].SetTab();
		}
		else 
		{
			m_is_event_active = true;
			m_ui_container["mail_detail_page"]["event_brief_root"]["end_status"].SetTab();
			m_ui_container["mail_detail_page"]["event_brief_root"].clickable = true;
			m_time_left = cur_event.m_end_time - TimerManager.GameTime();
			m_ui_container["mail_detail_page"]["event_brief_root"]["end_status"]["time_desc"].text = Util.SecToDHMS(m_time_left);
		}

		// Cancelling first makes sure repeated calls never stack two repeating timers.
		CancelInvoke("UpdateEventBriefTime");
		InvokeRepeating("UpdateEventBriefTime", 1.0f, 1.0f);
	}

	/// <summary>
	/// Fills the theme brief from m_mail_detail and map. is_event_active is required. event_brief
	/// is optional; without it the end time is 0, so any positive game time counts as ended.
	/// Inactive or ended events show no_event_status, running ones show the time left. Each label
	/// background is then widened to its text plus padding.
	/// </summary>
	private void SetThemeEventBriefItemValue(Hashtable map)
	{
		m_event_transform = m_ui_container["mail_detail_page"]["theme_event_brief_root"].transform;
		m_ui_container["mail_detail_page"]["theme_event_brief_root"]["point_desc"].text = Util.LongValueToCommaString(m_mail_detail.m_points);
		m_ui_container["mail_detail_page"]["theme_event_brief_root"]["normal_icon"].icon = DataUtil.GetIconName(30, m_mail_detail.m_event_ui);
		m_ui_container["mail_detail_page"]["theme_event_brief_root"]["event_title_desc"].text = m_mail_detail.m_event_title;

		// The kingdoms marker appears only when m_kindoms is 1.
		if (m_mail_detail.m_kindoms == 1)
		{
			m_ui_container["mail_detail_page"]["theme_event_brief_root"]["kingdoms"].active = true;
		}
		else
		{
			m_ui_container["mail_detail_page"]["theme_event_brief_root"]["kingdoms"].active = false;
		}

		m_is_event_active = (bool)map["is_event_active"];
		m_event_brief = new ThemeBasicEventBrief();
		m_event_brief.m_end_time = 0;
		if (map.ContainsKey("event_brief"))
		{
			m_event_brief = (ThemeBasicEventBrief)map["event_brief"];
		}

		if (!m_is_event_active || TimerManager.GameTime() > m_event_brief.m_end_time)
		{
			m_ui_container["mail_detail_page"]["theme_event_brief_root"]["no_event_status"].SetTab();
			UiUtil.SetBackgroundWidth(m_ui_container[m_event_transform]["no_event_status"]["time_desc"].transform, m_ui_container[m_event_transform]["no_event_status"]["time_desc_bg"].transform, 40, 0);
		}
		else
		{
			m_ui_container["mail_detail_page"]["theme_event_brief_root"]["end_status"].SetTab();
			m_time_left = m_event_brief.m_end_time - TimerManager.GameTime();
			m_ui_container["mail_detail_page"]["theme_event_brief_root"]["end_status"]["time_desc"].text = Util.SecToDHMS(m_time_left);
			UiUtil.SetBackgroundWidth(m_ui_container[m_event_transform]["end_status"]["time_desc"].transform, m_ui_container[m_event_transform]["end_status"]["time_desc_bg"].transform, 40, 0);
			UiUtil.SetBackgroundWidth(m_ui_container[m_event_transform]["end_status"]["time_lb"].transform, m_ui_container[m_event_transform]["end_status"]["time_lb_bg"].transform, 40, 0);
		}

		UiUtil.SetBackgroundWidth(m_ui_container[m_event_transform]["point_desc"].transform, m_ui_container[m_event_transform]["point_desc_bg"].transform, 40, 0);
		UiUtil.SetBackgroundWidth(m_ui_container[m_event_transform]["point_lb"].transform, m_ui_container[m_event_transform]["point_lb_bg"].transform, 40, 0);
		UiUtil.SetBackgroundWidth(m_ui_container["mail_detail_page"]["theme_event_brief_root"]["event_title_desc"].transform, m_ui_container["mail_detail_page"]["theme_event_brief_root"]["event_title_bg"].transform, 50, 0);

		CancelInvoke("UpdateEventBriefTime");
		InvokeRepeating("UpdateEventBriefTime", 1.0f, 1.0f);
	}

	/// <summary>
	/// Brief click: an active event opens ThemeEvent, on tab 2 if game time has passed its end;
	/// otherwise the history window opens. Hashtable.Add throws if the map already holds
	/// theme_detail_page.
	/// </summary>
	public void view_theme_event_brief_root(Hashtable hash_param)
	{
		if (m_is_event_active)
		{
			if (TimerManager.GameTime() > m_event_brief.m_end_time)
			{
				hash_param.Add("theme_detail_page", (int)THEME_DETAIL_EVENT_TAB_STATUS.THEME_DETAIL_EVENT_TAB_2);
			}
			MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_open"), hash_param);
		}
		else 
		{
			MsgManager.Broadcast(MsgHelper.Action("ThemeEventHistory", "action_open"), hash_param);
		}
	}

	/// <summary>
	/// Opens the Event window on its detail tab for an active event or its history tab otherwise.
	/// Hashtable.Add throws if tab_state is already present.
	/// </summary>
	public void view_event_brief_root(Hashtable hash_param)
	{
		if (m_is_event_active)
		{
			hash_param.Add("tab_state", EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
		}
		else
		{
			hash_param.Add("tab_state", EVENT_TAB_STATUS.EVENT_HISTORY_TAB);
		}
		MsgManager.Broadcast(MsgHelper.Action("Event", "action_open"), hash_param);
	}

	/// <summary>
	/// Ticks once per second. It decrements m_time_left and rewrites the end_status text while the
	/// value stays above zero. The tick that reaches zero marks the event inactive, shows
	/// no_event_status and stops the timer; for example from 2, the next tick shows 1 and the one
	/// after switches. Hiding the detail page also cancels the timer.
	/// </summary>
	private void UpdateEventBriefTime()
	{
		if (!m_ui_container["mail_detail_page"].active)
		{
			CancelInvoke("UpdateEventBriefTime");
		}

		m_time_left--;
		if (m_time_left > 0)
		{
			m_ui_container[m_event_transform]["end_status"]["time_desc"].text = Util.SecToDHMS(m_time_left);
		}
		else
		{
			m_is_event_active = false;
			m_ui_container[m_event_transform]["no_event_status"].SetTab();
			CancelInvoke("UpdateEventBriefTime");
		}
	}

	/// <summary>
	/// Labels jump_btn under cur_trans for six window types; any other jump type keeps the label's
	/// existing text.
	/// </summary>
	private void SetJumpBtnLabel(Transform cur_trans)
	{
		switch (m_mail_detail.m_jump_type)
		{
			case (int)WINDOW_TYPE.WINDOW_TYPE_ALLIANCE:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(117);
				break;
			case (int)WINDOW_TYPE.WINDOW_TYPE_MONSTER:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(118);
				break;
			case (int)WINDOW_TYPE.WINDOW_TYPE_BUILD:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(119);
				break;
			case (int)WINDOW_TYPE.WINDOW_TYPE_CORPS:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(120);
				break;
			case (int)WINDOW_TYPE.WINDOW_TYPE_HERO:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(121);
				break;
			case (int)WINDOW_TYPE.WINDOW_TYPE_COMBAT:
				m_ui_container[cur_trans]["jump_btn"].text = DocmData.GetLabel(122);
				break;
		}
	}

    /// <summary>
    /// Returns the language entry's name for id, or an empty string when TryLangById finds none;
    /// the translation labels use that value as it is.
    /// </summary>
    public string GetLanguageName(int id)
    {
        string language_name = string.Empty;
        DocmBaseData.Lang language_data = new DocmBaseData.Lang();

        if (DocmData.TryLangById(id, ref language_data))
        {
            language_name = language_data.name;
        }
        return language_name;
    }
}
