/*
 * Fills a detail window for one manor tile from the hash passed to view_open. view_init prepares
 * the widget container, registers two leader tabs and sets up a vertical scrolling list. view_open
 * then plays the open tween and calls SetManorDetailPage, which stores the tile data and sid in
 * fields that every later Set* helper reads, so it must run before them. SetManorBasicInfoRoot
 * branches on the tile's alliance, owner, type 20 and status 3 to choose icons, the shown leader
 * tab and the tip text. view_close blocks clicks and reverses the tween, or hides the root when
 * there is no tween.
 */
using System.Collections;
using UnityEngine;

public class ManorMainView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Scroll list over manor_main_scroll_view, bound in view_init and refreshed at the end of
    /// every SetManorDetailPage call.
    /// </summary>
    private CameraView m_main_list_view = new CameraView();
    private Vector3 m_camera_init_top_left_pos;
    /// <summary>
    /// Holds the wild_tab_status and leader_tab_status widgets; SetTab by name selects which of the
    /// two is active.
    /// </summary>
    private TabGroup m_leader_tab_group = new TabGroup();

    #region UI Event
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init, before any indexer lookup on the
    /// container.
    /// </summary>
    private static string[] needAddWidgetObj =
    {
        "manor_detail_page",
        "manor_info_root",
        "manor_basic_info_root",
        "tip_root",
        "manor_main_scroll_view",
        "manor_main_list_root",
        "manor_normal_root",
    };

    /// <summary>
    /// Assigned in SetManorDetailPage and read by every Set* helper; it stays null until the first
    /// view_open, so none of those helpers may run earlier.
    /// </summary>
    private ManorTileNeedData m_manor_tile_data;
    private int m_sid;

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        // Must come first, because the lookups below and in the other methods index the container
        // by these names.
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Pointing the tween at the window's own object lets view_open play it forward and
        // view_close play it in reverse.
        m_play_tween.tweenTarget = m_trans.gameObject;

        // Tabs are added wild first and then leader; later SetTab calls pick one of them by widget
        // name.
        m_leader_tab_group.AddTab(m_ui_container["leader_tab_group"]["wild_tab_status"].transform);
        m_leader_tab_group.AddTab(m_ui_container["leader_tab_group"]["leader_tab_status"].transform);

        m_main_list_view.Init(m_ui_container["manor_main_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_camera_init_top_left_pos = m_ui_container["manor_main_scroll_view"]["top_left"].transform.localPosition;
    }

    public override System.Collections.IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        // Plays forward for opening; view_close plays the same tween backwards.
        m_play_tween.Play(true);

        SetManorDetailPage(hash_param);

        yield break;
    }

    public override System.Collections.IEnumerator view_close(Hashtable hash_param)
    {
        // When SetClickable returns a collider, that collider is switched back on after the rest
        // of the window is made unclickable.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        // Without a tween there is no closing animation, so the root is hidden at once.
        if (m_play_tween != null)
            m_play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;

        yield break;
    }

    public void SetManorDetailPage(Hashtable hash_param)
    {
        // The hash must carry both "manor_tile_data" and "sid". A missing sid throws when null is
        // unboxed to int, and a missing tile throws on the m_manor_name read.
        m_manor_tile_data = (ManorTileNeedData) hash_param["manor_tile_data"];
        m_sid = (int)hash_param["sid"];

        string name = m_manor_tile_data.m_manor_name;
        m_ui_container["manor_detail_page"]["window_top_root"]["window_title_desc"].text = name;

        m_ui_container["manor_bg_no_tip_root"]["manor_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 1);

        SetManorInfoRoot();

        // Runs last so the list is rebuilt only after all content and the tip anchor have been
        // set.
        m_main_list_view.UpdateView(true, false, true);
    }

    private void SetManorInfoRoot()
    {
        SetManorBasicInfoRoot();
    }

    private void SetManorBasicInfoRoot()
    {
        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();

        m_ui_container["manor_info_root"]["manor_bg_no_tip_root"].SetTab();
        
        // 设置按钮图标
        SetBtnListIcon();


        // The tip anchor defaults to tip_root; status 3 shows the rank row and anchors to it
        // instead.
        Transform budget_tip_pos = m_ui_container["tip_root"].transform;
        if (m_manor_tile_data.m_status == 3)
        {
            m_ui_container["manor_main_list_root"]["manor_rank_root"].active = true;
            budget_tip_pos = m_ui_container["manor_main_list_root"]["manor_rank_root"].transform;
        }
        else
        {
            m_ui_container["manor_main_list_root"]["manor_rank_root"].active = false;
        }

        // Places manor_normal_root relative to whichever anchor was chosen above.
        UiUtil.SetWidgetUpDown(budget_tip_pos, m_ui_container["manor_normal_root"].transform, 1.0f, true);


        // 联盟判断显示---采邑类型默认为普通采邑
        if (m_manor_tile_data.m_al_brief.m_id > 0)
        {
            // An alliance id above 0 counts as owned: the owner's avatar becomes a clickable icon
            // and the leader tab is shown.
            m_ui_container["manor_basic_info_root"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.PLAYER, m_manor_tile_data.m_owner_data.m_avatar);
            m_ui_container["manor_basic_info_root"]["player_icon"].clickable = true;
            SetLeaderTabStatus();
            
            // 联盟玩家
            if (m_manor_tile_data.m_al_brief.m_id == player_detail.m_alliance_id)
            {
                SetSelfAllianceTabStatus();

                // 战争采邑 设置状态
                if (m_manor_tile_data.m_type == 20)
                {
                    if (m_manor_tile_data.m_status == 3)
                    {
                        // m_kid is compared with the sid from the hash; when they differ, label
                        // 60240 is used instead of 60137.
                        if (m_manor_tile_data.m_al_brief.m_kid != m_sid)
                        {
                            m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60240);
                        }
                        else
                        { 
                            m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60137); 
                        }
                    }
                    else
                    {
                        // Only the owner themself, matched by user id, gets 60237 or 60138; other
                        // members of the same alliance get 60203.
                        if (m_manor_tile_data.m_owner_data.m_id == UserData.GetUserId())
                        {
                            if (m_manor_tile_data.m_al_brief.m_kid != m_sid)
                            {
                                m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60237);
                            }
                            else
                            {
                                m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60138);
                            }
                        }
                        else
                        {
                            m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60203);
                        }
                    }
                }
            }
            else // 非本联盟玩家
            {
                // Other alliances get 60240 when m_kid differs from m_sid, otherwise 60136.
                if (m_manor_tile_data.m_al_brief.m_kid != m_sid)
                {
                    m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60240);
                }
                else
                { 
                    m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60136); 
                }
            }

        }
        else // 无归属或是野地
        {
            // For an unowned type 20 tile the icon is made unclickable. The province-icon branch
            // does not touch clickable, so it keeps the value left by the previous fill.
            if (m_manor_tile_data.m_type == 20)
            {
                int siege = ServerModel.GetSerManorResId(m_manor_tile_data.m_owner_data.m_sid);

                m_ui_container["manor_basic_info_root"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 132);
                m_ui_container["manor_basic_info_root"]["player_icon"].clickable = false;
            }
            else
            {
                m_ui_container["manor_basic_info_root"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_PROVINCE_ICON, 0);
            }

            SetOtherAllianceTabStatus();
            SetWildTabStatus();
        }
    }

    private void SetWildTabStatus()
    {
        // Switches the shared tab group away from the leader tab that the owned branch would have
        // chosen.
        m_leader_tab_group.SetTab("wild_tab_status");

        m_ui_container["wild_tab_status"]["wild_alliacne_desc"].text = DocmData.GetLabel(60135);

        if (m_manor_tile_data.m_type == 20)
        {
            if (m_manor_tile_data.m_status == 3 || m_manor_tile_data.m_owner_data.m_id <= 0)
            {
                m_ui_container["wild_kingdom_name_desc"].text = DocmData.GetLabel(60047); ;
            }
            else
            {
                m_ui_container["wild_kingdom_name_desc"].text = DocmData.GetLabel(60047); ;
            }
        }
        else
        {
            // For example, status 3, or an owner id of 0, gives label 61007; status 1 with owner
            // id 42 gives 61006.
            if (m_manor_tile_data.m_status == 3 || m_manor_tile_data.m_owner_data.m_id <= 0)
            {
                m_ui_container["wild_kingdom_name_desc"].text = DocmData.GetLabel(61007); ;
            }
            else
            {
                m_ui_container["wild_kingdom_name_desc"].text = DocmData.GetLabel(61006); ;
            }
        }

        m_ui_container["wild_tab_status"]["wild_king_name_desc"].text = DocmData.GetLabel(25);
    }

    private void SetLeaderTabStatus()
    {
        m_leader_tab_group.SetTab("leader_tab_status");

		// A VIP level of 0 or below selects the non-VIP name layout. Both layouts get the same
		// full name built from owner name, kingdom and alliance nick.
		if (m_manor_tile_data.m_owner_data.m_vip_level <= 0)
		{
			m_ui_container["have_not_vip_tab_status"].SetTab();
			m_ui_container["have_not_vip_tab_status"]["player_name_desc"].text = DataUtil.GetFullUserName(m_manor_tile_data.m_owner_data.m_name, m_manor_tile_data.m_al_brief.m_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);
		}
		else
		{
			m_ui_container["have_vip_tab_status"].SetTab();
			m_ui_container["have_vip_tab_status"]["player_name_desc"].text = DataUtil.GetFullUserName(m_manor_tile_data.m_owner_data.m_name, m_manor_tile_data.m_al_brief.m_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);
		}

        Coord player_coord = m_manor_tile_data.m_player_coord;
        // Label arguments are joined with '&'; sid 5 at coord (10, 20) passes "5&10&20".
        m_ui_container["leader_tab_status"]["kingdom_location_desc"].text = DocmData.GetEscLabel(60048, m_manor_tile_data.m_owner_data.m_sid + "&" + player_coord.m_x + "&" + player_coord.m_y);
        // Label 76 is filled with nick and name first, and that result becomes the single argument
        // of label 60046.
        string fullAllianceName = DocmData.GetEscLabel(76, m_manor_tile_data.m_al_brief.m_nick_name + "&" + m_manor_tile_data.m_al_brief.m_name);
        m_ui_container["alliance_name_lb_root"]["desc"].text = DocmData.GetEscLabel(60046, fullAllianceName);

        if (m_manor_tile_data.m_type == 20)
        {
            if (m_manor_tile_data.m_al_brief.m_kid != m_sid)
            {
                m_ui_container["kingdom_name_desc"].text = DocmData.GetLabel(60239); 
            }
            else
            { 
                m_ui_container["kingdom_name_desc"].text = DocmData.GetLabel(60047); ;
            }
        }
        else
        {
            // Non-war tiles use the same status and owner test as SetWildTabStatus: 61007 when
            // status is 3 or the owner id is 0 or below, else 61006.
            if (m_manor_tile_data.m_status == 3 || m_manor_tile_data.m_owner_data.m_id <= 0)
            {
                m_ui_container["kingdom_name_desc"].text = DocmData.GetLabel(61007); ;
            }
            else
            {
                m_ui_container["kingdom_name_desc"].text = DocmData.GetLabel(61006); ;
            }
        }
    }

    private void SetSelfAllianceTabStatus()
    {
        // Called only for the player's own alliance, so only they see the normal root's tab.
        m_ui_container["manor_normal_root"].SetTab();
    }

    private void SetOtherAllianceTabStatus()
    {
        // Called from the unowned branch before SetWildTabStatus, so the tip shows 60136 whenever
        // the tile has no alliance.
        m_ui_container["tip_root"]["tip_desc"].text = DocmData.GetLabel(60136);
    }

    private void SetBtnListIcon()
    {
        // Each row's war_sp sprite takes a fixed MANOR_MAIN icon index, applied on every fill
        // whatever the tile's state.
        m_ui_container["manor_main_list_root"]["manor_rank_root"]["manor_rank_item"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 6);
        m_ui_container["manor_main_list_root"]["manor_normal_root"]["manor_bonus_item"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 1);
        m_ui_container["manor_main_list_root"]["manor_normal_root"]["manor_loyola_item"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 3);
        m_ui_container["manor_main_list_root"]["manor_normal_root"]["manor_traitor_item"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 4);
        m_ui_container["manor_main_list_root"]["manor_normal_root"]["tax_item"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 5);
    }
    #endregion
}
