/*
 * Fills a player profile window with a header, a tabbed stats or buff list and a dragon tab, for
 * the local user or for another player. view_init must run first: it prepares the named widgets
 * and sets up the list and camera helpers that later calls index. view_open and
 * view_refresh_player_info pass the hashtable to SetPlayerinfoPage, which stores m_player_detail
 * and m_rank_list, fills the header, sets m_is_self, picks the buttons, moves the panels and
 * broadcasts the chosen tab's action. The tab handlers rebuild m_data_list and m_item_unm_list,
 * and InstantiateStatsList walks both in step to create and lay out rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInfoView : WindowBaseView
{
    //===========================================================================================
    //Data Define
    //===========================================================================================

    //Object Mem
    private CameraView          m_dragon_scroll_view                = new CameraView();
    /// <summary>
    /// Builds the stats and buff rows from three templates registered in view_init;
    /// InstantiateStatsList passes line index 0 for section titles, 1 for section bodies and 2 for
    /// owned titles.
    /// </summary>
    private InstantianObjList   m_stats_ins_obj_list                = new InstantianObjList();
    private UIPlayTween         m_play_tween                        = null;
	private GameObject			m_dragon_light						= null;

    //Data Mem
    private List<object>        m_data_list                         = null;
    /// <summary>
    /// Row count per non-empty section, in the same order as the headers in m_data_list;
    /// InstantiateStatsList takes one section per element.
    /// </summary>
    private List<int>           m_item_unm_list                     = new List<int>();
    /// <summary>
    /// Set in InstantiateStatsList when the viewed player owns at least one title; it decides
    /// whether the first section group re-initialises the list.
    /// </summary>
    private bool				m_bis_have_tile						= false;

    //Delegate Mem
	private StatsTitleFunction m_stat_title_fun;
    private StatsItemFunction m_stat_item_fun;

    //Logic Mem
    private Animation m_dragon_animation = null;
    private PlayerDetail m_player_detail;
    /// <summary>
    /// Only replaced when the open parameters contain "rank_list", so a refresh without it keeps
    /// the earlier ranks.
    /// </summary>
    private List<Rank> m_rank_list = null;
    private const string EQUIPMENT_ITEM_NAME = "equipment_item";
	/// <summary>
	/// True when the shown profile belongs to the logged-in user; the buttons, panel anchors and
	/// stat sections all depend on it.
	/// </summary>
	private bool m_is_self = false;
	private UITransform m_last_trans = null;

    //===========================================================================================
    //Function Define
    //===========================================================================================
    private static string[] needAddWidgetObj = new string[] {
        //--------------基础架构
        "playerinfo_page" ,
		"stats_list_panel",
		"stats_list_root",
		"buff_list_panel",
		"buff_list_root",
        "dragon_scroll_view",//(Camera)
        //--------------显示界面
        "title_root" ,
        "info_root" ,
        "header_tab_root" ,
		"footer_tab_root" ,
        //其他
        "br_self_pos",
		"br_other_pos",
    };
    //--------------------------------- System Function --------------

    //--------------View Function --------------

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // Must run before any m_ui_container lookup by these names, including the indices used
        // just below.
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
		
		List<InstantianObjList.Item> obj_list = new List<InstantianObjList.Item>();
		obj_list.Add(new InstantianObjList.Item()
		{
			m_name = "title_root",
			m_line_num = 1,
		});
		obj_list.Add(new InstantianObjList.Item()
        {
            m_name = "item_root",
            m_line_num = 1,
        });
        obj_list.Add(new InstantianObjList.Item()
        {
            m_name = "title_info_root",
            m_line_num = 1,
        });
		
        // Index 1 is "stats_list_panel" and index 2 is "stats_list_root", so rows are created
        // under the root inside that panel and scroll vertically.
        m_stats_ins_obj_list.Init(m_ui_container[needAddWidgetObj[1]].transform, 
            m_ui_container[needAddWidgetObj[1]][needAddWidgetObj[2]].transform, 
            obj_list,
			InstantianObjList.ScrollDirection.Vertical, false, 1);
		
        // Index 5 is "dragon_scroll_view", the camera-based view that view_dragon_tab_btn later
        // refreshes.
        m_dragon_scroll_view.Init(m_ui_container[needAddWidgetObj[5]].transform, CameraView.ScrollDirection.Vertical);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // The base coroutine is started separately and not waited on, so the page is filled in the
        // same frame the window opens.
        StartCoroutine(base.view_open(hash_param));
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        // Plays the open tween forward on the window; view_close plays it in reverse.
        m_play_tween.Play(true);
        
        // Must come after the tween starts; it reads the required "player_detail" and "status"
        // keys and throws if either is missing.
        SetPlayerinfoPage(hash_param);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        //关闭 UITweener Component 里面设置的 DisableOnFinished 指定对象的事件
        UnityEngine.BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (null != max_box_collider)
        {
            max_box_collider.enabled = true;
        }

        //播放动画然后关闭
        if (null != m_play_tween)
        {
            // Reverse play closes with the animation; without a tween the window is hidden at once
            // instead.
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        // Stops any Invoke calls still pending on this component so none fire after the window
        // closes.
        CancelInvoke();
        yield break;
    }

    private void view_refresh_player_info(Hashtable hash_param)
    {
        SetPlayerinfoPage(hash_param);
    }

    private void SetPlayerinfoPage(Hashtable hash_param)
    {
        // Optional key: when absent, the rank list from the earlier open stays in use.
        if (hash_param.Contains("rank_list"))
        {
            m_rank_list = (List<Rank>)hash_param["rank_list"];
        }

        //玩家详细
        m_player_detail = (PlayerDetail)hash_param["player_detail"];
        // Tab selector used by ClickTabBtn: 0 stats, 1 buff details, 2 dragon; any other value
        // selects no tab.
        int status = (int)hash_param["status"];
        // Defaults to true when the caller does not pass "re_pos"; it is passed on to the tab
        // handler.
        bool re_pos = true;
		if (hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];            
        }
        
        SetCommonInfo();
        // Must be set before SetBtnStatus, SetCameraView and the tab handlers, since all of them
        // branch on it.
        m_is_self = m_player_detail.m_user_id == UserData.GetUserId();
        SetBtnStatus();
        SetCameraView();
        ClickTabBtn(status, re_pos);
    }

    private void SetBtnStatus()
    {
        if (m_is_self)
        {
            m_ui_container["header_tab_root"]["self_tab"].SetTab();
            m_ui_container["footer_tab_root"]["self_tab"].SetTab();
        }
        else
        {
            m_ui_container["header_tab_root"]["other_tab"].SetTab();
            m_ui_container["footer_tab_root"]["other_tab"].SetTab();

            bool is_in_black_list = BlackListModel.IsInBlackList(m_player_detail.m_user_id);
            m_ui_container["footer_tab_root"]["block_btn"].active = !is_in_black_list;
            m_ui_container["footer_tab_root"]["unblock_btn"].active = is_in_black_list;

            int alliance_id = UserData.GetAllianceId();
            int alliance_pos = UserData.GetAlliancePos();
            // Management needs the own position to be at least 5 and strictly above the target's:
            // own 5 against target 4 gives true, 5 against 5 gives false.
            bool has_manage_right = alliance_pos >= 5
                                     && alliance_pos > m_player_detail.m_alliance_position_id;
            // The alliance_id > 0 guard stops two players who are both in no alliance (id 0) from
            // counting as allies.
            bool is_in_my_alliance = alliance_id > 0 && m_player_detail.m_alliance_id == alliance_id;

            // Allies get a manage button or its disabled form; other players get alliance, invite
            // or no-alliance buttons depending on their own alliance state.
            if (is_in_my_alliance)
            {
                m_ui_container["footer_tab_root"]["not_ally_status"].active = false;
                m_ui_container["footer_tab_root"]["can_not_manage_btn"].active = !has_manage_right;
                m_ui_container["footer_tab_root"]["manage_btn"].active = has_manage_right;
            }
            else
            {
                m_ui_container["footer_tab_root"]["ally_status"].active = false;
                bool isInAlliance = m_player_detail.m_alliance_id > 0;
                if (isInAlliance)
                {
                    m_ui_container["footer_tab_root"]["alliance_btn"].SetTab();
                }
                else
                {
                    // Invite shows only when the target has no alliance and the viewer holds
                    // management rights.
                    if (has_manage_right)
                    {
                        m_ui_container["footer_tab_root"]["invite_btn"].SetTab();
                    }
                    else
                    {
                        m_ui_container["footer_tab_root"]["no_allaince_btn"].SetTab();
                    }
                }
            }
        }
    }

    private void SetTitleStatus(Transform title_tran, Title title)
    {
        UITransform title_desc = null;
        UITransform bonus_desc = null;

        // Title id 1 always gets the king styling whatever its type; other titles use type 1 for
        // the positive style and type 2 for the negative one.
        if (title.m_id == 1)
        {
            m_ui_container[title_tran]["bg_root"]["bg_king_stauts"].SetTab();
            m_ui_container[title_tran]["title_name_desc_root"]["name_king_desc_stauts"].SetTab();
            m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_king_desc_stauts"].SetTab();

            title_desc = m_ui_container[title_tran]["title_name_desc_root"]["name_king_desc_stauts"];
            bonus_desc = m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_king_desc_stauts"];
        }
        else
        {
            if (title.m_type == 1)
            {
                m_ui_container[title_tran]["bg_root"]["bg_positive_status"].SetTab();
                m_ui_container[title_tran]["title_name_desc_root"]["name_positive_desc_status"].SetTab();
                m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_positive_desc_status"].SetTab();

                title_desc = m_ui_container[title_tran]["title_name_desc_root"]["name_positive_desc_status"];
                bonus_desc = m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_positive_desc_status"];
            }
            else if (title.m_type == 2)
            {
                m_ui_container[title_tran]["bg_root"]["bg_negative_status"].SetTab();
                m_ui_container[title_tran]["title_name_desc_root"]["name_negative_desc_status"].SetTab();
                m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_negative_desc_status"].SetTab();

                title_desc = m_ui_container[title_tran]["title_name_desc_root"]["name_negative_desc_status"];
                bonus_desc = m_ui_container[title_tran]["title_bonus_desc_root"]["bonus_negative_desc_status"];
            }
        }
        // The labels chosen above receive the name and buff text, so the text lands in whichever
        // style tab was just activated.
        title_desc.text = DocmData.GetTitleDesc(title.m_title_sid, title.m_name);
        m_ui_container[title_tran]["title_icon"].icon = title.m_icon_name;
        bonus_desc.text = GetTitleBuffListString(title);
    }
    private void ClickTabBtn(int select_status, bool re_pos)
    {
        // Tab handlers cast "re_pos" without checking, so it must always be added here.
        Hashtable para = new Hashtable();
        para.Add("re_pos", re_pos);
        switch (select_status)
        {
            case 0:
                m_ui_container["header_tab_root"]["stats_tab_btn"].SetButton();
                // Each case highlights its header button and then broadcasts the matching
                // PlayerInfo action with the parameters.
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_stats_tab_btn"), para);
                break;
            case 1:
                m_ui_container["header_tab_root"]["buff_detail_tab_btn"].SetButton();
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_buff_detail_tab_btn"), para);
                break;
            case 2:
                m_ui_container["header_tab_root"]["dragon_tab_btn"].SetButton();
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_dragon_tab_btn"), para);
                break;
        }
    }

    private void SetCameraView()
    {
        // Picks the anchor for the viewer case and moves the stats panel's bottom-right corner to
        // it; the dragon view is only moved for other players.
        Transform trans = m_is_self ? m_ui_container["br_self_pos"].transform : m_ui_container["br_other_pos"].transform;
        m_ui_container["stats_list_panel"]["bottom_right"].transform.position = trans.position;
        if (!m_is_self)
        {
            m_ui_container["dragon_scroll_view"]["bottom_right"].transform.position = trans.position;
        }
    }

    private void SetCommonInfo()
    {
        //玩家名称/学院/职务
        bool isInAlliance = m_player_detail.m_alliance_id > 0;
        string userName;
        string commityName;
        string positionName;
        if (isInAlliance)
        {
            // Label 92 formats the alliance nickname, and the user name is appended after it.
            userName = DocmData.GetEscLabel(92, m_player_detail.m_alliance_nick_name) + m_player_detail.m_user_name; 
            commityName = DocmData.GetEscLabel(47266,m_player_detail.m_alliance_name);

            DocmBaseData.AlliancePosition allicance_pos_docm = default(DocmBaseData.AlliancePosition);
			string alliance_pos_name = string.Empty;
			// When no position entry matches the id, the position label is filled with an empty
			// name.
			if (DocmData.TryAlliancePositionById(m_player_detail.m_alliance_position_id, ref allicance_pos_docm))
			{
				alliance_pos_name = allicance_pos_docm.name;
			}

            positionName = DocmData.GetEscLabel(47267, alliance_pos_name);
        }
        else
        {
            userName    = m_player_detail.m_user_name;
            // Without an alliance, both the alliance and position lines show label 25 inside their
            // own format labels.
            commityName = DocmData.GetEscLabel(47266, DocmData.GetLabel(25));
            positionName= DocmData.GetEscLabel(47267, DocmData.GetLabel(25));//无学院
        }

        // Adds the kingdom to the name after the alliance prefix has been applied.
        userName = DataUtil.GetFullUserName(userName, m_player_detail.m_kindom_id, 
			string.Empty,false);
        // Builds other than release prefix the user id, so user 123 named "Bob" shows as
        // "123-Bob".
        if (!Const.IS_RELEASE)
        {
            userName = string.Format("{0}-{1}", m_player_detail.m_user_id, userName);
        }
        m_ui_container["basic_info"]["name_desc"].text = userName;
        m_ui_container["basic_info"]["level_desc"].text = DocmData.GetEscLabel(14,m_player_detail.m_level.ToString());
        m_ui_container["basic_info"]["alliance_desc"].text = commityName;
        m_ui_container["basic_info"]["pos_desc"].text = positionName;

        m_ui_container["info_root"]["player_icon"].icon = m_player_detail.m_player_icon_name;

        //玩家实力排名部分
        m_ui_container["info_root"]["force_count_info"]["king_force_desc"].text = Util.LongValueToCommaString(m_player_detail.m_force);
        m_ui_container["info_root"]["kills_count_info"]["king_kill_desc"].text = Util.LongValueToCommaString(m_player_detail.m_force_kill);
    }

    public void view_stats_tab_btn(Hashtable hash_param)
    {
		m_ui_container["header_tab_root"]["stats_tab_btn"].SetButton();
		bool re_pos = (bool)hash_param["re_pos"];
        m_stat_title_fun = SetStatsTitleValue;
        m_stat_item_fun = SetStatsItemValue;
        // New lists on every tab switch keep sections from an earlier tab from piling up.
        m_item_unm_list = new List<int>();
        m_data_list = new List<object>();

        m_ui_container["tab_status_root"]["stats_tab"].SetTab();
        // The rank section (header 5) goes first when ranks exist, then stat sections by key 0, 1,
        // 2 and so on.
        SetDynamicObjList(m_rank_list, hash_param);
        SetDynamicObjList(m_player_detail.m_stat_data, hash_param);
        // Passing true lets owned titles be placed above the stat sections.
        InstantiateStatsList(true);
    }
    public void view_buff_detail_tab_btn(Hashtable hash_param)
    {		
		m_ui_container["header_tab_root"]["buff_detail_tab_btn"].SetButton();

		bool re_pos = (bool)hash_param["re_pos"];
        m_stat_title_fun = SetBuffTitleValue;
        m_stat_item_fun = SetBuffItemValue;
        m_item_unm_list = new List<int>();
        m_data_list = new List<object>();
		
        //需要从后端获得玩家自己的数值加成
        Dictionary<int, List<BuffReward>> profile_buff = (Dictionary<int, List<BuffReward>>)hash_param["profile_buff"];
        SetDynamicObjList(profile_buff, hash_param);
        // Called without titles, so the buff list starts straight with its first category.
        InstantiateStatsList();
    }

    private void InstantiateStatsList(bool b_show_title = false)
    {
        int i;
        int nCurShowIndex = 0;
        List<Transform> group = new List<Transform>();
        Transform title_tran = null;
		//头衔
		List<Title> titles = ManorModel.GetUserOwnTitle(m_player_detail.m_user_id);
		// Titles are fetched again on every call, so this flag follows the latest data for the
		// shown user.
		m_bis_have_tile = titles.Count > 0;
		if (m_bis_have_tile)
		{
            if (b_show_title)
            {
                // At most five titles are shown: seven owned titles create five rows, two create
                // two.
                int group_count = titles.Count<=5?titles.Count:5;
                // Title rows use line index 2 and initialise the list, so the sections below must
                // not initialise it again.
                m_stats_ins_obj_list.GopInstantiate(group_count, ref group,// 创建一组
                    2, true, true);// line_index,is_init，is_global
                for (i = 0; i < group_count; i++)
                {                 
                    SetTitleStatus(group[i], titles[i]);
                    // title_tran ends on the last title row, which becomes the anchor the first
                    // section title is stacked under.
                    title_tran = group[i];
                }
            }
		}
        for (i = 0; i < m_item_unm_list.Count; i++)
        {
            //创建一组
			//修改第一项
            if (0==nCurShowIndex)
            {
                // The first section group initialises the list only when no title rows were
                // created before it.
                if (!m_bis_have_tile ||!b_show_title)
				{
					m_stats_ins_obj_list.GopInstantiate(1, ref group,// 创建一组
						0, true, true);// line_index,is_init，is_global
				}
				else
				{
					m_stats_ins_obj_list.GopInstantiate(1, ref group,// 创建一组
						0, false, true);// line_index,is_init，is_global
				}
            }
            else
            {
			   m_stats_ins_obj_list.GopInstantiate(1, ref group,// 创建一组
					 0, false, true);// line_index,is_init，is_global
            }
            Transform title_trans = group[0];
            if (null != title_tran)
            {
                // Stacks this section's title directly below the previous title row or section
                // body, with no gap.
                UiUtil.SetWidgetUpDown(title_tran, title_trans, 0f);
            }
            title_tran = title_trans;
            //设置
            m_stat_title_fun(title_trans, nCurShowIndex);
			//递增
            nCurShowIndex++;
			
			
            //创建一组 stats
            m_stats_ins_obj_list.GopInstantiate(1, ref group,// 创建一组
                    1, false, true);// line_index,is_init，is_global

            Transform stats_root_trans = group[0];
            //创建属性
            ObjInstantian stats_obj_instantian = new ObjInstantian();
            stats_obj_instantian.Init(
                m_ui_container[stats_root_trans]["item_list_root"].transform,
                0,
                0f,
                1);
            // Creates one row per entry of this section; group now holds those rows in order.
            stats_obj_instantian.Instantiate(m_item_unm_list[i], ref group, true);
            //重设 ObjInstantian -- item_root的父节点为item_list_root，重新设置bg的宽高
            {
                int j,count;
                for (j = 0, count = group.Count; j < count; j++)
                {
                    // Each row takes the next data entry: with section sizes [2, 3], index 0 is a
                    // header, 1–2 rows, 3 a header, 4–6 rows.
                    m_stat_item_fun(group[j], nCurShowIndex);
					
					nCurShowIndex++;
                }

                Transform obj_ins_root = m_ui_container[stats_root_trans]["item_list_root"].transform;
                // Bounds are measured after the rows are filled so the backgrounds fit the real
                // content.
                Bounds item_list_bounds = NGUIMath.CalculateRelativeWidgetBounds(obj_ins_root);
                Transform bg_tans = m_ui_container[stats_root_trans]["bg"].transform;
                {
                    UIWidget widget = bg_tans.GetComponent<UIWidget>();
                    // The background is 30 units taller than the rows and the frame 4 taller: rows
                    // 200 high give 230 and 204.
                    widget.height = (int)(item_list_bounds.size.y + 30f);
                    // Centres the widget on the rows, adding the row root's local y because the
                    // bounds are relative to that root.
                    bg_tans.localPosition = new Vector3(bg_tans.localPosition.x,
                                                        item_list_bounds.center.y + obj_ins_root.localPosition.y,
                                                        bg_tans.localPosition.z);
                }
                Transform bg_kuang_trans = m_ui_container[stats_root_trans]["bg_kuang"].transform;
                {
                    UIWidget widget = bg_kuang_trans.GetComponent<UIWidget>();
                    widget.height = (int)(item_list_bounds.size.y + 4f);
                    bg_kuang_trans.localPosition = new Vector3(bg_kuang_trans.localPosition.x,
                                                                item_list_bounds.center.y + obj_ins_root.localPosition.y,
                                                                bg_kuang_trans.localPosition.z);
                }
            }
            //更新布局
            UiUtil.SetWidgetUpDown(title_tran, stats_root_trans, 0f);
            title_tran = stats_root_trans;
            // Updates the list camera after every section, so the scroll range follows the content
            // as it grows.
            m_stats_ins_obj_list.UpdateCamera(true, false);
        }
    }

    private void SetDynamicObjList(List<Rank> data_dic, Hashtable hash_param)
    {
        // A null or empty rank list adds no header and no count, so the rank section is left out.
        if (data_dic != null && data_dic.Count > 0)
        {
            // Header 5 makes GetStatsTitleName show the rank title for this section.
            m_data_list.Add(5);
            for (int j = 0; j < data_dic.Count; j++)
            {
                StatsInfo stat_info = new StatsInfo();
                // Keys look like "5-0", "5-1"; SetStatsItemValue splits them back and also uses
                // them to look up the row name.
                stat_info.m_doc_str = 5.ToString() + "-" + j.ToString();
                stat_info.m_data = (long)data_dic[j].m_rank;
                m_data_list.Add(stat_info);
            }

            if (data_dic.Count > 0)
            {
                m_item_unm_list.Add(data_dic.Count);
            }
        }
    }

    private void SetDynamicObjList<T>(Dictionary<int, List<T>> data_dic, Hashtable hash_param)
    {
        // Reads keys 0 to Count-1 through the indexer, so keys must run from 0 with no gap or a
        // KeyNotFoundException is thrown.
        for (int i = 0; i < data_dic.Count; i++)
        {
            // For other players, category 1 is skipped entirely, with neither header nor rows.
            if (!m_is_self && 
                i == 1)
            {
                continue;                
            }

            m_data_list.Add(i);
            List<T> states_list = data_dic[i];
            for (int j = 0; j < states_list.Count; j++)
            {
                StatsInfo stat_info = new StatsInfo();
                // Key "i-j" holds category and row position; the row position drives the striped
                // background.
                stat_info.m_doc_str = i.ToString() + "-" + j.ToString();
                stat_info.m_data = states_list[j];
                m_data_list.Add(stat_info);
            }

            if (states_list.Count > 0)
            {
                m_item_unm_list.Add(states_list.Count);
            }
        }
    }

    public void view_dragon_tab_btn(Hashtable hash_param)
	{
		m_ui_container["header_tab_root"]["dragon_tab_btn"].SetButton();
        m_ui_container["tab_status_root"]["dragon_tab"].SetTab();

		bool re_pos = (bool)hash_param["re_pos"];
        // Without a dragon only the empty state is shown; the model and equipment are loaded only
        // when one exists.
        bool has_dragon = m_player_detail.m_has_dragon;
        if (has_dragon)
        {
            m_ui_container["dragon_tab"]["has_dragon_status"].SetTab();
            m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_name_desc"].text = m_player_detail.m_hero_name;
            m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_level_desc"].text = DocmData.GetEscLabel(6,m_player_detail.m_hero_lv.ToString());
            LoadDragonPrefab();
            SetDragonEquipmentsInfo();
        }
        else
        {
            m_ui_container["dragon_tab"]["no_dragon_status"].SetTab();            
        }
		// Refreshes the dragon view after either state, passing on re_pos from the tab parameters.
		m_dragon_scroll_view.UpdateView(re_pos, false, true);
    }

    private void LoadDragonPrefab()
	{
        UnityEngine.GameObject dragon_root = m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].gameObject;
        // A root that already has children is treated as loaded, so the model is created once and
        // later visits only replay the animation.
        if (dragon_root.transform.childCount == 0)
        {
            // The root is positioned and tilted before loading so the model appears at that pose.
            m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].transform.localPosition = new Vector3(-20, -90, 2200);
            m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].transform.localEulerAngles = new Vector3(-23, 0, 0);

            UiUtil.LoadDragonModel(dragon_root, (obj) =>
            {
                if (null != obj)
                {
                    // Only a loaded object scales the root twelvefold and adds the model; a null
                    // result leaves the root empty.
                    m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].transform.localScale = Vector3.one * 12f;
                    UiUtil.CleanWeakLoad(m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].transform);

                    GameObject go = Util.AddChild(m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].gameObject, obj as GameObject);
                    //make mesh shader dragon shadow
                    ShaderUtil.FixDragonModel(go.transform);

                    // The light rig is added beside the model under the same root and given the
                    // same 145 degree y rotation.
                    GameObject prefab = ResourceManager.Load("prefab/scene/DragonScene/DragonLights") as GameObject;
                    m_dragon_light = Util.AddChild(m_ui_container["dragon_tab"]["has_dragon_status"]["dragon_ani_root"].gameObject, prefab);
                    go.transform.localEulerAngles = new Vector3(0, 145, 0);
                    m_dragon_light.transform.localEulerAngles = new Vector3(0, 145, 0);

                    foreach (Light light in m_dragon_light.GetComponentsInChildren<Light>())
                    {
                        // The mask holds only the root's layer bit, for example layer 5 gives 32,
                        // so these lights affect just that layer.
                        light.cullingMask = 1 << dragon_root.gameObject.layer;
                    }

                    m_dragon_animation = go.GetComponentInChildren<Animation>();
                    m_dragon_animation.wrapMode = WrapMode.Loop;
                    m_dragon_animation.Play("stand_01");
                }
            });
        }

        // On later visits the stand loop is started again and the light masks are set again from
        // the root's current layer.
        if ((null != m_dragon_animation))
        {
            m_dragon_animation.Play("stand_01");
        }

        if (null != m_dragon_light)
        {
            foreach (Light light in m_dragon_light.GetComponentsInChildren<Light>())
            {
                light.cullingMask = 1 << dragon_root.gameObject.layer;
            }
        }
    }

    delegate void TitleFunction(Title title, Transform trans);
    delegate void StatsTitleFunction(Transform trans, int item_idx);
    delegate void StatsItemFunction(Transform trans, int item_idx);
    private void SetStatsTitleValue(Transform trans, int item_idx)
    {
        // item_idx must point at a section header; a StatsInfo at that position makes the cast
        // throw.
        int stats_data_index = (int)(m_data_list[item_idx]);
        m_ui_container[trans]["title_desc"].text = GetStatsTitleName(stats_data_index);
	}

	private void SetStatsItemValue(Transform trans, int item_idx)
    {
		StatsInfo stat_info = (StatsInfo)m_data_list[item_idx];
        //00-0
        string[] infos = stat_info.m_doc_str.Split('-');
        int first_index = int.Parse(infos[0]);
        int second_index = int.Parse(infos[1]);
        string data_value = Util.LongValueToCommaString((long)stat_info.m_data);
        // Percent entries are stored in hundredths, so 1550 is shown as 15.5 inside label 5.
        if (IsPercentData(first_index, second_index))
		{
            data_value = DocmData.GetEscLabel(5,((long)stat_info.m_data / 100f).ToString());
        }

        //名字
        //玩家信息 - 系统属性加成
        DocmBaseData.PlayerInfo player_info_docm = default(DocmBaseData.PlayerInfo);
        // The row name is looked up by the full key, for example "0-6"; without a match the name
        // is cleared.
        if (DocmData.TryGetPlayerInfoById(stat_info.m_doc_str, ref player_info_docm))
        {
            m_ui_container[trans]["name_desc"].text = player_info_docm.name;
        }
        else
        {
            m_ui_container[trans]["name_desc"].text = string.Empty;
        }

        m_ui_container[trans]["data_desc"].text = data_value;
		
		// Even row positions show the background and odd ones hide it, giving alternating stripes.
		if ((second_index & 1) == 0)
		{
			m_ui_container[trans]["bg"].active = true;
		}
		else
		{
			m_ui_container[trans]["bg"].active = false;
		}
	}
	private void SetBuffTitleValue(Transform trans, int item_idx)
    {
		// The header int here is a buff display category id, not a stats category.
		int id = (int)m_data_list[item_idx];
		
        m_ui_container[trans]["title_desc"].text = BuffInfoModel.GetBuffTitleNameByDisplayCategory(id);
    }
    private void SetBuffItemValue(Transform trans, int item_idx)
    {
		StatsInfo stat_info = (StatsInfo)m_data_list[item_idx];
        //00-0
        string[] infos = stat_info.m_doc_str.Split('-');
        int first_index = int.Parse(infos[0]);
        int second_index = int.Parse(infos[1]);

		BuffReward buff_info = (BuffReward)stat_info.m_data;
        string data_value =Util.LongValueToCommaString(buff_info.m_val);
		// This is the text that is shown: GetBuffNumDesc formats it from the buff id, type and
		// value, with the value cast to int.
		data_value =DataUtil.GetBuffNumDesc(buff_info.m_id,buff_info.m_type,(int)buff_info.m_val);

        //名字
        
        m_ui_container[trans]["name_desc"].text = buff_info.m_name;
        m_ui_container[trans]["data_desc"].text = data_value;
       
        // Same striping as the stats rows: even row positions show the background.
        if (second_index % 2 == 0)
        {
            m_ui_container[trans]["bg"].active = true;
        }
        else
        {
            m_ui_container[trans]["bg"].active = false;
        }
    }

    private string GetStatsTitleName(int index)
    {
        // Indices 0 to 4 are the stat categories and 5 the rank section; any other index gives an
        // empty title.
        switch (index)
        {
            case 0: ///战斗
                return DocmData.GetLabel(47122);
            case 1: ///城堡
                return DocmData.GetLabel(47123);
            case 2: ///资源
                return DocmData.GetLabel(47124);
            case 3: ///英雄
                return DocmData.GetLabel(47125);
            case 4: ///科技
                return DocmData.GetLabel(47126);
            case 5: ///宝箱
                return DocmData.GetLabel(47127);
			default:
				return string.Empty;
        }
    }

    //6/12 - 暴击伤害/暴击伤害减免
    private bool IsPercentData(int first_idx, int second_idx)
    {
		// Only category 0 rows 6 and 12 are percent values; any other pair is shown as a plain
		// number.
		return first_idx == 0
               && (second_idx == 6
                   || second_idx == 12);
	}
	/// <summary>
	/// 获得称号属性加成列表
	/// </summary>
	public string GetTitleBuffListString(Title title) 
	{		
		string result = string.Empty;
		// An empty buff list returns an empty string.
		for (int i = 0; i < title.m_buff_list.Count; i++)
		{
			BuffInfoBrief buff_info = title.m_buff_list[i];
			string bonus = string.Empty;
			// A positive bonus is formatted with the reward label for the buff id; otherwise the
			// buff's all_rewards template is used, or the id text when no entry is found.
			if(buff_info.m_bonus > 0)
			{
				bonus = DocmData.GetEscLabel(DataUtil.GetBuffRewardDesc(buff_info.m_id),buff_info.m_bonus.ToString());
			}
			else
			{
				DocmBaseData.BuffInfo buff_docm = default(DocmBaseData.BuffInfo);
				string buffs=buff_info.m_id.ToString();
				if (DocmData.TryBuffInfoById(buff_info.m_id, ref  buff_docm))
				{
					buffs = buff_docm.all_rewards;
				}
				bonus = DocmData.GetEscLabel(buffs, buff_info.m_bonus.ToString());
			}
			// Later entries are joined as label 60051 over "previous&\tnext", so buffs A and B
			// give GetEscLabel(60051, "A&\tB").
			if(i > 0)
			{
				bonus = "\t" + bonus;			
				result = DocmData.GetEscLabel(60051, result + "&" + bonus);
			}
			else
			{
				result = bonus;
			}
		}
		
		return result;
	}
    private void SetDragonEquipmentsInfo()
    {
        //装备数据
        List<DragonEquip> equipMents = DragonModel.ParseDragonEquipList(m_player_detail.m_equip_json);
        for (int i = 0; i < equipMents.Count; i++)
        {
            DragonEquipPos equip_pos = equipMents[i].m_equip_pos;
            // The slot widget name is the position parameter followed by "equipment_item".
            UITransform equip_trans = m_ui_container[Util.AddParam(equip_pos.m_pos) + EQUIPMENT_ITEM_NAME];

            //已激活
            if (equip_pos.m_status == 0)
            {
                //获取对应装备信息
                DragonSvrEquipment svr_equip = equipMents[i].m_svr_equip;
                GameEquipment game_equip = EquipmentModel.GetGameEquipment(svr_equip.m_id);
                equip_trans["equipment_status"].SetTab();
                equip_trans["equipment_status"]["item_icon"].icon = game_equip.m_baisc.m_icon_name;
                equip_trans["equipment_status"]["item_quality"].icon = DataUtil.GetIconName(75, svr_equip.m_level);
            }
            //未激活
            else if (equip_pos.m_status == 1)
            {
                equip_trans["no_equipment_status"].SetTab();
                equip_trans["no_equipment_status"]["item_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EUIPMENT_DEFAULT_TYPE, equip_pos.m_pos);
                equip_trans["no_equipment_status"]["has_equip_status"].active = false;
            }
            //锁住
            else
            {
                equip_trans["lock_status"].SetTab();
            }
        }
    }
}
