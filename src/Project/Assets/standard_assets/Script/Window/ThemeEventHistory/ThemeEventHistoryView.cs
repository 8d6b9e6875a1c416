/*
 * Draws the two pages of the theme event history window, switched through one TabGroup: an event
 * list page and a rank detail page for a single event. view_open stores the mode and fills the
 * list page. The event list panel asks SetEventListItem for each row and passes an index into
 * m_event_list. Picking an event shows the detail page, whose title row and ranking rows are
 * created through m_rank_list_panel_inst and chained one under another. m_is_alliance_theme is set
 * when the list page is filled and then decides the labels and row builder on the detail page, so
 * the list page must be set first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class ThemeEventHistoryView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    private static string [] needAddWidgetObj = {
        "history_list_page",
        "history_event_rank_detail_page",
        
    };

    /// <summary>
    /// The list is kept after the list page is drawn so that SetEventListItem can index into it and
    /// the back button can redraw the same list without a new request.
    /// </summary>
    private List<ThemeBasicEventBrief> m_event_list = new List<ThemeBasicEventBrief> ();
	/// <summary>
	/// Holds the ranking entries of the event currently shown. Row index i in SetRankListItem
	/// indexes this list.
	/// </summary>
	private List<HistoryThemeEventPlayerInfo> m_player_info_list = new List<HistoryThemeEventPlayerInfo>();
	private bool m_is_alliance_theme = false;
    private TabGroup m_theme_event_history_window_tab_group = new TabGroup();
	private InstantianObjList m_event_list_panel_inst = new InstantianObjList();
	private InstantianObjList m_rank_list_panel_inst = new InstantianObjList();

	public ThemeEventHistoryView()
	{
	}

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;


		m_theme_event_history_window_tab_group.AddTab(m_ui_container["history_list_page"].transform);
        
		m_theme_event_history_window_tab_group.AddTab(m_ui_container["history_event_rank_detail_page"].transform);

		//event_list
		m_event_list_panel_inst.Init(
			m_ui_container["event_list_panel"].transform,
			m_ui_container["event_list_root"].transform,
			null,
			212,
			0,
			1,
			InstantianObjList.ScrollDirection.Vertical,
			true
		);
		// Rows are filled by callback: SetEventListItem receives a row transform and the event
		// index, so it reads m_event_list at call time rather than at init.
		m_event_list_panel_inst.SetDynamic(SetEventListItem);

		// The rank panel gets two templates in this order. GopInstantiate later uses 0 for the
		// title row (rank_title_root) and 1 for ranking rows (rank_list_item).
		List<InstantianObjList.Item> items = new List<InstantianObjList.Item>();
		items.Add(new InstantianObjList.Item(){m_name = "rank_title_root",m_line_num = 1});
		items.Add(new InstantianObjList.Item(){m_name = "rank_list_item",m_line_num = 1});
		
		m_rank_list_panel_inst.Init(
			m_ui_container["rank_list_panel"].transform,
			m_ui_container["rank_list_panel"]["rank_list_root"].transform,
			items,
			InstantianObjList.ScrollDirection.Vertical,
            false,
			1
		);

        m_ui_container["rank_list_panel"]["bottom_right"].transform.localPosition 
            = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["history_event_rank_detail_page"]["footer"]["bottom_right"].transform,m_ui_container["rank_list_panel"]["bottom_right"].transform , m_ui_container["history_event_rank_detail_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // view_open always shows the list page, so a detail page shown before closing is not
        // restored.
        SetHistoryListPage(hash_param);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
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

	private void SetHistoryListPage(Hashtable hash_param)
    {
		// This cast needs the key. The controller always adds is_alliance_theme before rendering,
		// and view_history_rank_detail_back_btn re-adds it.
		m_is_alliance_theme = (bool)hash_param["is_alliance_theme"];
		m_theme_event_history_window_tab_group.SetTab("history_list_page");
        if (m_is_alliance_theme)
		{
			m_ui_container["history_list_page"]["window_top_root"]["title_lb"].text = DocmData.GetLabel("65104");
		}
		else
        {           
            m_ui_container["history_list_page"]["window_top_root"]["title_lb"].text = DocmData.GetLabel("65069");
        }
        m_event_list = (List<ThemeBasicEventBrief>)hash_param["event_list"];

        bool re_pos = true;
        if(hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

		// This gives the panel the row count; rows are then drawn through SetEventListItem. re_pos
		// is true by default from the controller and false when coming back from the detail page.
		m_event_list_panel_inst.SetLayerMaxIdx(m_event_list.Count,re_pos);
        if (m_event_list.Count == 0)
		{
            m_ui_container["no_event_list_lb"].active = true;
        }
		else
		{
            m_ui_container["no_event_list_lb"].active = false;
		}
		
    }
    /// <summary>
    /// This is the panel callback. index is the event's position in m_event_list, so that list must
    /// be set before the panel asks for rows.
    /// </summary>
    private void SetEventListItem(Transform trans,int index)
    {    
        var item = m_event_list[index];
        // The event id in the row name is what the controller's action__d_event_list_item parses
        // as a long.
        trans.name = Util.AddParam(item.m_id) + "event_list_item";
        m_ui_container[trans]["theme_event_history_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, (int)item.m_icon_name);

        m_ui_container[trans]["event_title_desc"].text = item.m_name;
        UiUtil.SetBackgroundWidth(m_ui_container[trans]["event_title_desc"].transform, m_ui_container[trans]["event_title_bg"].transform, 40, 0);
        m_ui_container[trans]["event_time_desc"].text = Util.SecToYMDHMS(item.m_begin_time) + "--" + Util.SecToYMDHMS(item.m_end_time);
        UiUtil.SetBackgroundWidth(m_ui_container[trans]["event_time_desc"].transform, m_ui_container[trans]["event_time_bg"].transform, 40, 0);
        var has_multi_kindoms = item.m_has_multi_kindom;

        // Events spanning several kingdoms, and alliance-mode rows otherwise, both show the corner
        // mark with icon 47, each with its own label. Personal single-kingdom rows switch to
        // no_corner_mark_root instead.
        if (has_multi_kindoms)
        {
            m_ui_container[trans]["kindoms_corner_mark_root"].SetTab();
            IconCtrl.LoadIcon(m_ui_container[trans]["kindoms_corner_mark_root"]["corner_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 47), false);
            m_ui_container[trans]["kindoms_corner_mark_root"]["corner_lb"].text = DocmData.GetLabel("65057");
        }
        else
        {
			if(m_is_alliance_theme)
			{
            	m_ui_container[trans]["kindoms_corner_mark_root"].SetTab();
            	IconCtrl.LoadIcon(m_ui_container[trans]["kindoms_corner_mark_root"]["corner_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 47), false);
            	m_ui_container[trans]["kindoms_corner_mark_root"]["corner_lb"].text = DocmData.GetLabel("65097");
			}
			else
			{
            	m_ui_container[trans]["no_corner_mark_root"].SetTab();
			}
        }
        
    }
	
	/// <summary>
	/// Shows one event's ranking. Labels follow the mode, the info box is sized and placed, then a
	/// title row and one row per entry of event_detail.m_player_list are created and stacked in
	/// order.
	/// </summary>
	private void SetHistoryEventRankDetailPage(Hashtable hash_param)
	{   	
		m_theme_event_history_window_tab_group.SetTab("history_event_rank_detail_page");
        var event_detail = (HistoryThemeEventPlayerDetail)hash_param["event_rank_detail"];
		
		if(m_is_alliance_theme)
		{
			m_ui_container["history_event_rank_detail_page"]["window_top_root"]["title_lb"].text = DocmData.GetLabel("65104");
            m_ui_container["history_event_rank_detail_page"]["event_information_root"]["event_information_lb"].text = DocmData.GetLabel("65109");
		}
		else
		{
			m_ui_container["history_event_rank_detail_page"]["window_top_root"]["title_lb"].text = DocmData.GetLabel("65069");
            m_ui_container["history_event_rank_detail_page"]["event_information_root"]["event_information_lb"].text = DocmData.GetLabel("65070");
		}

        // The background is sized after the label text is set above, so its size follows the
        // current mode's label.
        UiUtil.SetBackgroundHeight(m_ui_container["event_information_root"]["event_information_lb"].transform, m_ui_container["event_information_root"]["event_information_bg"].transform, 10, 5);
		
		var center = m_ui_container["history_event_rank_detail_page"]["content"]["top_left"].transform;
		// The content's top_left is the shared reference for placing both the info root and the
		// rank panel's top_left.
		UiUtil.SetWidgetUpDown(m_ui_container["event_information_root"].transform,center,5,true);

		m_ui_container["rank_list_panel"]["top_left"].transform.localPosition
            = UiUtil.GetLocalPostionByCommonRoot(center, m_ui_container["rank_list_panel"]["top_left"].transform, m_ui_container["history_event_rank_detail_page"]["content"].transform);	


		m_player_info_list = event_detail.m_player_list;

        bool re_pos = true;
        if(hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

		//item list
		var t_list = new List<Transform>();
		m_rank_list_panel_inst.GopInstantiate(1,ref t_list,0,true,true,false);
		var title_root = t_list[0];
		//title
		m_ui_container[title_root]["title_lb"].text = (!m_is_alliance_theme)?DocmData.GetLabel("65071"):DocmData.GetLabel("65111");
		m_ui_container[title_root]["refresh_time_desc"].text = DocmData.GetEscLabel(30003,Util.SecToYMDHMS(event_detail.last_update_time));
		
		var con_ui = title_root;
		
		// t_list is reused for the ranking rows from template 1. The loop below treats t_list[i]
		// as the row for m_player_info_list[i].
		m_rank_list_panel_inst.GopInstantiate(m_player_info_list.Count,ref t_list,1,false,true,false);

		// Each row is laid out against con_ui with a gap of 10, starting from the title row, and
		// con_ui then moves to that row. For three entries the chain is title, row 0, row 1, row
		// 2.
		for(int i=0;i<t_list.Count;i++)
		{
			UiUtil.SetWidgetUpDown(con_ui,t_list[i],10,true);	
            SetRankListItem(t_list[i], i);
			con_ui = t_list[i];
		}
	}

    /// <summary>
    /// Going back from the detail page rebuilds the list page from the stored m_event_list and
    /// mode, with re_pos false and no new server request.
    /// </summary>
    public void view_history_rank_detail_back_btn(Hashtable hash_param)
    {
        hash_param.Add("event_list",m_event_list);
        hash_param.Add("re_pos",false);
		hash_param.Add("is_alliance_theme",m_is_alliance_theme);
        SetHistoryListPage(hash_param);
    }

	/// <summary>
	/// Reads the event_rank_detail key that the controller's action__d_event_list_item adds before
	/// rendering.
	/// </summary>
	public void view__d_event_list_item(Hashtable hash_param)
	{
		SetHistoryEventRankDetailPage(hash_param);
	}

    /// <summary>
    /// Dispatches on the mode stored by SetHistoryListPage. Both builders apply the same rank and
    /// row-0 rules, but alliance rows are always unclickable.
    /// </summary>
    private void SetRankListItem(Transform trans, int i)
    {
		if(m_is_alliance_theme)
		{
			SetAllianceThemeListItem(trans, i);
		}
		else
		{
			SetThemeListItem(trans, i);
		}
    }
	// set alliance theme
    private void SetAllianceThemeListItem(Transform trans, int i)
    {		
		// Row i shows m_player_info_list[i]. Index 0 is the special row, whose rank and accuracy
		// decide its look.
		var info = m_player_info_list[i];
		//clear up all
        m_ui_container[trans].clickable = false;
		//no one join
		if(m_player_info_list.Count == 1 && info.rank == 0)
		{
			// A single entry with rank 0 means nobody took part, so only the no_one_join panel is
			// shown and the row gets no name or rank.
			m_ui_container[trans]["no_one_join_root"].SetTab();
			m_ui_container[trans]["no_one_join_root"]["no_one_join_lb"].text = DocmData.GetLabel((!m_is_alliance_theme)?"65074":"65116");
		}
		else//have join
		{
			trans.name = Util.AddParam(info.m_uid) + "rank_list_item";
			m_ui_container[trans]["have_join_root"].SetTab();
			m_ui_container[trans]["arrow_sp"].active = false;

			//alliance
            m_ui_container[trans]["name_desc"].text = DocmData.GetEscLabel(76,info.m_al_short_name + "&" + info.m_al_name);			//kindom			
			m_ui_container[trans]["king_num_desc"].text = "K" + info.m_sid.ToString();
			//rank num
            if (i > 0 && i < 4)
            {
                // Rows 1 to 3 show a list icon instead of a number: i = 1 uses icon 0 and i = 3
                // uses icon 2. Row 0 and rows from 4 on show info.rank as text.
                m_ui_container[trans]["num_desc"].active =false;
                m_ui_container[trans]["serial_icon"].icon = DataUtil.GetIconName(ICON_TYPE.LIST_ICON, i-1);
            }
            else
            {
                m_ui_container[trans]["num_desc"].text = info.rank.ToString();
                m_ui_container[trans]["serial_icon"].active = false;
            }

			//not rank,not accurate
			if(i==0)
			{
				// Row 0 with rank 0 shows the not-joined panel. With a nonzero but inaccurate rank
				// it shows the not-in-rank panel; otherwise its labels turn red. Every other row
				// is styled brown.
				if(info.rank == 0)//not rank
				{
					m_ui_container[trans]["not_join_root"].SetTab();
					m_ui_container[trans]["not_join_root"]["not_join_lb"].text = DocmData.GetLabel((!m_is_alliance_theme)?"65073":"65112");
				}
				else if(!info.m_is_accurate)//not accurate
				{
					m_ui_container[trans]["not_in_rank_root"].SetTab();
					m_ui_container[trans]["not_in_rank_root"]["not_in_rank_lb"].text = DocmData.GetLabel((!m_is_alliance_theme)?"65083":"65113");
				}
				else //my rank
				{				
            		UiUtil.SetLabelStyle(m_ui_container[trans]["num_desc"].transform, LabelStyle.Red24B);
            		UiUtil.SetLabelStyle(m_ui_container[trans]["name_desc"].transform, LabelStyle.Red24N);
            		UiUtil.SetLabelStyle(m_ui_container[trans]["king_num_desc"].transform, LabelStyle.Red24N);
				}
			}
			else
			{
            	UiUtil.SetLabelStyle(m_ui_container[trans]["num_desc"].transform, LabelStyle.Brown24B);
            	UiUtil.SetLabelStyle(m_ui_container[trans]["name_desc"].transform, LabelStyle.Brown24N);
            	UiUtil.SetLabelStyle(m_ui_container[trans]["king_num_desc"].transform, LabelStyle.Brown24N);
			}

		}
    }	

	//set theme
    private void SetThemeListItem(Transform trans, int i)
    {		
		// Same row rules as SetAllianceThemeListItem, but rows stay clickable unless nobody joined
		// or row 0 is unranked or inaccurate. A click can then reach action__d_rank_list_item with
		// m_uid in the row name.
		var info = m_player_info_list[i];
        m_ui_container[trans].clickable = true;

		//no one join
		if(m_player_info_list.Count == 1 && info.rank == 0)
		{
			m_ui_container[trans]["no_one_join_root"].SetTab();
            m_ui_container[trans].clickable = false;
		}
		else//have join
		{
			trans.name = Util.AddParam(info.m_uid) + "rank_list_item";
			m_ui_container[trans]["have_join_root"].SetTab();

            // The alliance short name is added through label 76 only when it is present; otherwise
            // the plain player name is shown.
            if (!string.IsNullOrEmpty(info.m_al_short_name))
            {
			    m_ui_container[trans]["name_desc"].text =  DocmData.GetEscLabel(76,info.m_al_short_name + "&" + info.m_name);
            }
            else
            {
                m_ui_container[trans]["name_desc"].text = info.m_name;
            }
			//kindom			
			m_ui_container[trans]["king_num_desc"].text = "K" + info.m_sid.ToString();

            //rank num
            if (i > 0 && i < 4)
            {
                m_ui_container[trans]["num_desc"].active = false;
                m_ui_container[trans]["serial_icon"].icon = DataUtil.GetIconName(ICON_TYPE.LIST_ICON, i-1);
            }
            else
            {
                m_ui_container[trans]["num_desc"].text = info.rank.ToString();
                m_ui_container[trans]["serial_icon"].active = false;
            }

			//not rank,not accurate
			if(i==0)
			{
				if(info.rank == 0)//not rank
				{
					m_ui_container[trans]["not_join_root"].SetTab();
					m_ui_container[trans].clickable = false;
				}
				else if(!info.m_is_accurate)//not accurate
				{
					m_ui_container[trans]["not_in_rank_root"].SetTab();
                    m_ui_container[trans].clickable = false;
				}
				else //my rank
				{
                    m_ui_container[trans].clickable = true;
                    UiUtil.SetLabelStyle(m_ui_container[trans]["num_desc"].transform, LabelStyle.Red24B);
                    UiUtil.SetLabelStyle(m_ui_container[trans]["name_desc"].transform, LabelStyle.Red24N);
                    UiUtil.SetLabelStyle(m_ui_container[trans]["king_num_desc"].transform, LabelStyle.Red24N);
					
				}
			}
			else
			{
                UiUtil.SetLabelStyle(m_ui_container[trans]["num_desc"].transform, LabelStyle.Brown24B);
                UiUtil.SetLabelStyle(m_ui_container[trans]["name_desc"].transform, LabelStyle.Brown24N);
                UiUtil.SetLabelStyle(m_ui_container[trans]["king_num_desc"].transform, LabelStyle.Brown24N);
			}
		}
        
    }

	public void view_rank_reward_btn(Hashtable hash_param)
	{
	}
}
