/*
 * View for the forge filter popup. On open it asks the ForgeFilter controller for the page, then
 * draws one row per filter item from the "fi_list" in hash_param. After each redraw it shows the
 * select-all state, reports it back to the controller, and enables the filter button only while
 * some item is selected. A one-second repeating check runs while the page is shown and cancels
 * itself once the page is hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ForgeFilterView : WindowBaseView
{
    UIPlayTween m_play_tween;

    TabGroup m_forge_filter_window_tab_group = new TabGroup();

    InstantianObjList m_filter_dyn_list_panel_inst = new InstantianObjList();
    
    static string[] needAddWidgetObj = new string[]{ "filter_page", "filter_btn", "select_all_btn" };

    public override void view_init( Hashtable hash_param )
    {
        base.view_init( hash_param );

        m_ui_container.Prepare( needAddWidgetObj );

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_filter_window_tab_group.AddTab( m_ui_container[ "filter_page" ].transform );

        // Rows are created in bulk by GopInstantiate in SetBaseInfoRoot rather than through a
        // per-row callback.
        m_filter_dyn_list_panel_inst.Init( m_ui_container[ "filter_dyn_list_panel" ].transform, m_ui_container[ "filter_list_root" ].transform, null, 60.0f, 0, 1, InstantianObjList.ScrollDirection.Vertical );
    }

    public override IEnumerator view_open( Hashtable hash_param )
    {
        UiUtil.SetClickable( m_trans, true );
        m_ui_container[ m_trans ].active = true;
        m_play_tween.Play( true );
        
        // page_state is fixed at 0, so opening always broadcasts action_filter_page to the
        // controller.
        int page_state = 0;
        switch( page_state )
        {
            default:
            {
                MsgManager.Broadcast( MsgHelper.Action( "ForgeFilter", "action_filter_page" ), hash_param );
                break;
            }
        }

        yield break;
    }

     public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable( this.transform, false );
        if( max_box_collider != null )
        {
            max_box_collider.enabled = true;
        }

        if( m_play_tween != null )
        {
            m_play_tween.Play( false );
        }
        else
        {
            m_ui_container[ m_trans ].active = false;
        }

        // Cancels every Invoke on this view, including the repeating UpdateFilterPage started in
        // SetFilterPage.
        CancelInvoke();
        
        yield break;
    }

    public void view_filter_page( Hashtable hash_param )
    {
        SetFilterPage( hash_param );
    }

    void SetFilterPage( Hashtable hash_param )
    {
        this.CancelInvoke("UpdateFilterPage");

        m_forge_filter_window_tab_group.SetTab( "filter_page" );
        m_ui_container[ "pop_window_frame" ][ "window_title_desc" ].text = DocmData.GetLabel( 49306 );

        SetBaseInfoRoot( hash_param );

        // Started after a CancelInvoke of the same method, so reopening the page never stacks two
        // repeating calls.
        InvokeRepeating("UpdateFilterPage", 1.0f, 1.0f);
    }

    void UpdateFilterPage()
    {
        if( m_ui_container[ "filter_page" ].active == false )
        {
            this.CancelInvoke("UpdateFilterPage");
            return;
        }

        return;
    }

    void SetBaseInfoRoot(Hashtable hash_param)
    {
        List<FilterItem> fi_list = (List<FilterItem>)hash_param["fi_list"];
        // re_pos defaults to true when absent; the controller passes false for toggles so the list
        // keeps its scroll position.
        bool re_pos = hash_param.ContainsKey("re_pos") == false || (bool)hash_param["re_pos"];

        List<Transform> target_Ary = new List<Transform>();
        m_filter_dyn_list_panel_inst.GopInstantiate( fi_list.Count, ref target_Ary, re_pos );

        bool has_selected = false;
        bool has_select_all = true;
        for( int i = 0; i < fi_list.Count; ++i )
        {
            Transform tran = target_Ary[ i ];
            FilterItem fi = fi_list[ i ];

            // The row name carries the index i, which the controller parses back to find the item
            // that was clicked.
            tran.name = Util.AddParamList( new List<object>() { i } ) + "filter_list_item";
            m_ui_container[ tran ][ "name_desc" ].text = fi.m_name;
            m_ui_container[ tran ][ "can_select_status" ][ "tab_selected_bg" ].active = fi.m_selected;
            m_ui_container[ tran ][ "can_select_status" ][ "tab_unselect_bg" ].active = !fi.m_selected;

            // has_selected becomes true once any item is selected; has_select_all becomes false
            // once any item is not. An empty list gives false and true.
            has_selected |= fi.m_selected;

            if(!fi.m_selected)
            {
                has_select_all = false;
            }
        }

        m_ui_container[ "select_all_btn" ][ "can_select_status" ][ "tab_selected_bg" ].active = has_select_all;
        m_ui_container[ "select_all_btn" ][ "can_select_status" ][ "tab_unselect_bg" ].active = !has_select_all;

        Hashtable hash_table = new Hashtable();
        hash_table.Add( "has_select_all", has_select_all );

        // Tells the controller the state on screen so its select-all toggle flips from the right
        // value.
        MsgManager.Broadcast( MsgHelper.Action( "ForgeFilter", "action_has_select_all" ), hash_table );

        // The filter button can be clicked only while at least one item is selected.
        UiUtil.SetBtnClickStatus( m_ui_container[ "filter_btn" ].transform, has_selected );
    }

    void SetFilterTitleItem( Transform trans, int index )
    {
        m_ui_container[ trans ][ "desc" ].text = "desc";
    }

    public void view__d_filter_list_item( Hashtable hash_param )
    {
        SetBaseInfoRoot( hash_param );
    }

    void SetFilterListItem( Transform trans, int index )
    {
        m_ui_container[ trans ][ "name_desc" ].text = "name_desc";
    }

    public void view_ok_btn( Hashtable hash_param )
    {

    }

    public void view_cancel_btn( Hashtable hash_param )
    {

    }
}
