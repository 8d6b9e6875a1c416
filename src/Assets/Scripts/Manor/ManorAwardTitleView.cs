/*
 * Renders the honor-title window from the tables the controller passes. view_open plays the open
 * tween and, for HonorPage, selects the side button from the first title's bonus sign and sizes
 * the scroll list to the title count. The list calls SetHonorListItem for each row it shows. That
 * method names the row after its title id so the controller can read the id back, and shows either
 * the holder with a dismiss layout or the title buffs with an entitle layout. A one-second
 * repeating invoke updates the remaining-time bars and asks the controller to refresh when a title
 * runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManorAwardTitleView : WindowBaseView
{
	private static string[] needAddWidgetObj = new string[]
	{
		"award_page",
		"title_page",
	};
    private TabGroup m_honor_tab_group = new TabGroup();
    private ButtonGroup loyola_traitor_btn_group = new ButtonGroup();
    private DynamicScrollObjList m_manor_title_list = new DynamicScrollObjList();
    private DynamicScrollObjList m_honor_list_panel_inst = new DynamicScrollObjList();
    private UIPlayTween m_play_tween = null;
    private int page_state = 0;
	/// <summary>
	/// Same list the controller last rendered. Row callbacks index into it, so it must be replaced
	/// before the scroll list is resized.
	/// </summary>
	private List<Title> m_title_list = null;

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

		m_ui_container.Prepare(needAddWidgetObj);

		// The open and close animations target the window root. view_close hides the root directly
		// when there is no tween.
		m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = this.m_trans.gameObject;
		m_honor_tab_group.AddTab(m_ui_container["award_page"].transform);

		loyola_traitor_btn_group.InitGroup();
		loyola_traitor_btn_group.AddButtonInGroup(m_ui_container["loyola_tab_btn"].transform);
		loyola_traitor_btn_group.AddButtonInGroup(m_ui_container["traitor_tab_btn"].transform);

		// The vertical list calls SetHonorListItem with a row transform and that row's index into
		// m_title_list to fill each row.
		m_honor_list_panel_inst.Init(
			m_ui_container["honor_list_panel"].transform,
			m_ui_container["honor_list_root"].transform,
			SetHonorListItem,
			DynamicScrollObjList.ScrollDirection.Vertical,
			null,
			null,
			null,
			0,
			50,
			false);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        // Only HonorPage renders anything; other states leave the window as it was.
        page_state = (int)hash_param["page_state"];
        switch (page_state)
        {
            case (int)ManorTitlePageState.HonorPage:
                SetHonorPage(hash_param);
                break;
            default:
                break;
        }
		yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Turns off clicks on the window while it closes, then re-enables the box collider that
        // SetClickable returns, if any.
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null) max_box_collider.enabled = true;
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
		yield break;
    }

    #region ----------Honor Page----------

    private void SetHonorPage(Hashtable hash_param)
    {
        m_honor_tab_group.SetTab("award_page");
		m_ui_container["award_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(60192);
		SetHonorInfoRoot(hash_param);
    }

	/// <summary>
	/// Cancels its own repeating invoke once award_page is inactive; otherwise does nothing.
	/// </summary>
	private void UpdateHonorPage()
    {
        if (!m_ui_container["award_page"].active)
        {
            CancelInvoke("UpdateHonorPage");
            return;
        }
    }

	public void view_close_btn(Hashtable hash_param)
    {
     
    }

    #endregion

    #region ----------Honor Page - Title Info Page----------

    private void SetHonorInfoRoot(Hashtable hash_param)
    {
        // Cancelling first keeps a reopen or tab refresh from stacking a second one-second timer.
        // The timer is started again at the end.
        CancelInvoke("UpdateTitleDismissTime");
		
		m_title_list = (List<Title>)hash_param["title_list"];

		// A positive first bonus highlights the Loyola button; anything else highlights the
		// Traitor button. The list must be non-empty, and its first title needs at least one buff.
		if (m_title_list[0].m_buff_list[0].m_bonus > 0)
		{
			loyola_traitor_btn_group.ClickOnObject("loyola_tab_btn");
		}
		else
		{
			loyola_traitor_btn_group.ClickOnObject("traitor_tab_btn");
		}

		// A title_index from the controller keeps re_pos true and scrolls to that title. Without
		// one, the caller's re_pos decides, and the refreshes after a dub pass false.
		bool re_pos = true;
		int title_index = 0;
		if (hash_param.ContainsKey("title_index"))
		{
			title_index = (int)hash_param["title_index"];
		}
		else
		{
			re_pos = (bool)hash_param["re_pos"];
		}

		m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count, re_pos);

		// Index 0 means no target, so a held title at the top is not scrolled to. Otherwise the
		// index is shifted by one before scrolling; for example, title_index 2 looks at item 3.
		if(title_index != 0)
		{
			title_index++;
			m_honor_list_panel_inst.LookAtItemByIdx(title_index);
			// Repeats the scroll through a coroutine that acts only while award_page is still
			// active.
			StartCoroutine(DelayLookAtItemByIdx(title_index));
		}

		InvokeRepeating("UpdateTitleDismissTime", 1f, 1f);
    }

	private IEnumerator DelayLookAtItemByIdx(int idx)
	{
		if (m_ui_container["award_page"].active)
		{
			m_honor_list_panel_inst.LookAtItemByIdx(idx);
		}
		yield break;
	}

    /// <summary>
    /// Runs every second over the rows currently built. For each row it finds the title by the id
    /// in the row name. For an occupied title with a countdown, it sets the bar to the share of
    /// time already used. Example: duration 3600, awarded 1000 and game time 2800 give an end of
    /// 4600 with 1800 left, so the bar is 0.5. Once game time reaches the end, it asks the
    /// controller to refresh, and asks again every tick while the row stays expired.
    /// </summary>
    private void UpdateTitleDismissTime()
    {
         // Cancelling does not return, so this tick still runs over the rows.
         if (!m_ui_container["award_page"].active)
        {
            CancelInvoke("UpdateTitleDismissTime");
        }

           List<Transform> trans_list =  m_honor_list_panel_inst.GetTransfromList();

           for (int i = 0; i < trans_list.Count; i++)
           {
               Transform trans = trans_list[i];

			   List<string> param_list = Util.GetParamList(trans.name);

			   if (param_list.Count < 2)
			   {
				   continue;
			   }

			   int param_1 = int.Parse(param_list[0]);

			   Title t = default(Title);

			   for (int j = 0; j < m_title_list.Count; j++)
			   {
				   if (param_1 == m_title_list[j].m_id)
				   {
					   t = m_title_list[j];

					   break;
				   }
			   }

               if (t.m_occupy_player_id > 0)
               {
				   // A duration of -1 or an awarded time of 0 marks a title with no countdown.
				   if(t.m_duration_time == -1 || t.m_awarded_time == 0)
				   {
					   continue;
				   }

                   long end_time = t.m_duration_time + t.m_awarded_time;

                   if (end_time > TimerManager.GameTime())
                   {
                       m_ui_container[trans]["title_progress_bar"].active = true;
                       m_ui_container[trans]["title_progress_bar"].sliderValue = 1 - (float)(end_time - TimerManager.GameTime()) / (float)t.m_duration_time;
                       m_ui_container[trans]["title_progress_bar"]["desc"].text = DocmData.GetEscLabel(60230, Util.SecToDHMS(end_time - TimerManager.GameTime()));
                   } 
                   else
                   {
					   MsgManager.Broadcast(MsgHelper.Action("ManorAwardTitle", "action_refresh_title_page"), new Hashtable());
                   }
               }
           }
    }

    /// <summary>
    /// Called by the scroll list for each row. The name prefix carrying the title id is what
    /// action_dismiss_btn, action_entitle_btn and UpdateTitleDismissTime parse back. Occupied
    /// titles show the dismiss layout and free ones the entitle layout.
    /// </summary>
    private void SetHonorListItem(Transform trans, int index)
    {
		Title title = m_title_list[index];
        trans.name = Util.AddParam(title.m_id) + "honor_list_item";

        if (title.m_occupy_player_id > 0)
        {
            SetDismissBtnTabStatus(trans, index);
            SetHonorPlayerNameTabStatus(trans, index);
        }
        else
        {
            SetEntitleBtnTabStatus(trans, index);
            SetHonorNameTabStatus(trans, index);
        }
    }

    private void SetDismissBtnTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["dismiss_status"].active = true;
        m_ui_container[trans]["entitle_status"].active = false;
    }

    private void SetHonorNameTabStatus(Transform trans, int index)
    {
		Title title = m_title_list[index];
        m_ui_container[trans]["entitle_status"]["honor_icon"].icon = title.m_icon_name;
        m_ui_container[trans]["entitle_status"]["honor_name_desc"].text = title.m_name;
        m_ui_container[trans]["entitle_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["entitle_status"]["splite_sp"].transform, index);
    }

    /// <summary>
    /// Fills the dismiss layout with the holder's name. Titles without a countdown hide the bar,
    /// while running ones show it with the same fixed row heights and offsets. An expired title
    /// falls back to the entitle layout even though it still has a holder, until a refresh replaces
    /// the list.
    /// </summary>
    private void SetHonorPlayerNameTabStatus(Transform trans, int index)
    {
		Title title = m_title_list[index];
        m_ui_container[trans]["dismiss_status"]["honor_icon"].icon = title.m_icon_name;
        m_ui_container[trans]["dismiss_status"]["honor_name_desc"].text = title.m_name;
        m_ui_container[trans]["dismiss_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
		m_ui_container[trans]["dismiss_status"]["player_name_desc"].text = DataUtil.GetFullUserName(
			title.m_occupy_player_name,
			title.m_kid,
			title.m_occupy_al_nick,
			!string.IsNullOrEmpty(title.m_occupy_al_nick));
		if (title.m_duration_time == -1 || title.m_awarded_time == 0)
		{
			m_ui_container[trans]["title_progress_bar"].active = false;
			UiUtil.SetBackgroundHeight(m_ui_container[trans]["dismiss_content"].transform, m_ui_container[trans]["splite_sp"].transform, 40, 5f);
			UiUtil.SetBackgroundHeight(m_ui_container[trans]["dismiss_content"].transform, m_ui_container[trans]["size_bound_widget"].transform, 42, 5f);
			m_ui_container[trans]["splite_sp"].transform.localPosition = new Vector3(0, 80f, 0);
			m_ui_container[trans]["size_bound_widget"].transform.localPosition = new Vector3(0, 81f, 0);
		}
		else
		{
			long end_time = title.m_duration_time + title.m_awarded_time;
			if (end_time > TimerManager.GameTime())
			{
				m_ui_container[trans]["title_progress_bar"].active = true;
				m_ui_container[trans]["title_progress_bar"].sliderValue = 1 - (float)(end_time - TimerManager.GameTime()) / (float)title.m_duration_time;
				m_ui_container[trans]["title_progress_bar"]["desc"].text = DocmData.GetEscLabel(60230,
				Util.SecToDHMS(end_time - TimerManager.GameTime()));
				UiUtil.SetBackgroundHeight(m_ui_container[trans]["dismiss_content"].transform, m_ui_container[trans]["splite_sp"].transform, 40, 5f);
				UiUtil.SetBackgroundHeight(m_ui_container[trans]["dismiss_content"].transform, m_ui_container[trans]["size_bound_widget"].transform, 42, 5f);
				m_ui_container[trans]["splite_sp"].transform.localPosition = new Vector3(0, 80f, 0);
				m_ui_container[trans]["size_bound_widget"].transform.localPosition = new Vector3(0, 81f, 0);
			}
			else
			{
				SetEntitleBtnTabStatus(trans, index);
				SetHonorNameTabStatus(trans, index);
			}
		}
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["dismiss_status"]["splite_sp"].transform, index);
    }

    private void SetEntitleBtnTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["dismiss_status"].active = false;
        m_ui_container[trans]["entitle_status"].active = true;
    }

    private void SetCanNotEntitleTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["dismiss_status"].active = false;
        m_ui_container[trans]["entitle_status"].active = true;
    }

	/// <summary>
	/// Replaces the list with the controller's new one, highlights the Loyola button and resets the
	/// scroll list with re_pos true.
	/// </summary>
	private void view_loyola_tab_btn(Hashtable hash_param)
	{
		m_title_list = (List<Title>)hash_param["title_list"];
		
		loyola_traitor_btn_group.ClickOnObject("loyola_tab_btn");

		m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count, true);
	}

	private void view_traitor_tab_btn(Hashtable hash_param)
	{
		m_title_list = (List<Title>)hash_param["title_list"];
		
		loyola_traitor_btn_group.ClickOnObject("traitor_tab_btn");

		m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count, true);
	}

    public void view_dismiss_btn(Hashtable hash_param)
    {}

    public void view_entitle_btn(Hashtable hash_param)
    {}

	/// <summary>
	/// After the server refresh, the list is swapped and the scroll list is resized with re_pos
	/// false.
	/// </summary>
	public void view_refresh_title_page(Hashtable hash_param)
	{
		m_title_list = (List<Title>)hash_param["title_list"];
		m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count, false);
	}
    #endregion

    /// <summary>
    /// Builds the brief title page: one honor_pop_info_root header followed by one
    /// honor_brief_list_item template per title. With 3 titles there are 4 entries, and row i shows
    /// title i - 1. The header label and text depend on whether page_state is TitlePage.
    /// </summary>
    private void SetManorTitlePage(Hashtable hash_param)
    {
        m_honor_tab_group.SetTab("title_page");
		m_title_list = (List<Title>)hash_param["title_list"];
        if (page_state == (int)ManorTitlePageState.TitlePage)
        {
            m_ui_container["title_page"]["manor_bonus_bg"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);
            m_ui_container["title_page"]["window_title_desc"].text = DocmData.GetLabel(60131);
        }
        else
        {
            m_ui_container["title_page"]["manor_bonus_bg"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);
            m_ui_container["title_page"]["window_title_desc"].text = DocmData.GetLabel(60132);
        }
        List<string> tpl_name_list = new List<string>();
        tpl_name_list.Add("honor_pop_info_root");
        for (int i = 0, max = m_title_list.Count; i < max; i++)
        {
            tpl_name_list.Add("honor_brief_list_item");
        }
        m_manor_title_list.SetItemListByMaxIdx(tpl_name_list, true);
    }

    /// <summary>
    /// Row callback for the brief page. Index 0 fills the header text. Every other row is renamed
    /// with its title id for action__d_honor_brief_list_item, and shows either the holder or the
    /// title's buffs.
    /// </summary>
    private void DynamicSetTitleValue(Transform trans, int index)
    {
        if (index == 0)
        {
            if (page_state == (int)ManorTitlePageState.TitlePage)
            {
                m_ui_container[trans]["honor_tips_desc"].text = DocmData.GetLabel(60153);
            }
            else
            {
                m_ui_container[trans]["honor_tips_desc"].text = DocmData.GetLabel(60154);
            }
        }
        else
        {
			Title title = m_title_list[index - 1];
            trans.name = Util.AddParam(title.m_id) + "honor_brief_list_item";
            m_ui_container[trans]["honor_name_desc"].text = title.m_name;
            m_ui_container[trans]["honor_icon"].icon = title.m_icon_name;

            if (title.m_occupy_player_id > 0)
            {
                SetTitlePlayerNameTabStatus(trans, index);
            }
            else
            {
                SetTitleNameTabStatus(trans, index);
            }
        }
    }

    private void SetTitleNameTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["not_assign_status"].active = true;
        m_ui_container[trans]["have_assign_status"].active = false;
		Title title = m_title_list[index - 1];
        m_ui_container[trans]["not_assign_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
    }

    private void SetTitlePlayerNameTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["not_assign_status"].active = false;
        m_ui_container[trans]["have_assign_status"].active = true;
		Title title = m_title_list[index - 1];
        m_ui_container[trans]["have_assign_status"]["player_name_desc"].text = DataUtil.GetFullUserName(title.m_occupy_player_name, title.m_kid, title.m_occupy_al_nick, title.m_occupy_al_nick != string.Empty);
        m_ui_container[trans]["have_assign_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
    }
}
