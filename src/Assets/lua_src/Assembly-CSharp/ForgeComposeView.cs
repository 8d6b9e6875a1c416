/*
 * Runs the forge compose window, which shows up to four slots filled from the selected matter
 * beside the target matter it composes into, plus a scrollable list of owned matters. Each entry
 * point (page open, refresh, the two tab buttons, picking an item) copies the selected and target
 * Matter and the owned list out of hash_param into fields, then redraws the slots, the footer
 * state and the list. The list panel calls SetCrystalMatItem back once per row; that callback
 * records the row showing the target matter. view_refresh then scrolls to that row and animates
 * its count up from the value saved when the item was picked. A matter id of -1 means nothing is
 * selected throughout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ForgeComposeView : WindowBaseView
{
    UIPlayTween m_play_tween;
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init before any of them is looked up.
    /// </summary>
    static string[] needAddWidgetObj = new string[]{ "forge_compose_page", "mats_tab_group", "mats_btn_group", "crystal_mat_tab_status", "base_info_root", "compose_mat_info_root" };

    TabGroup m_forge_compose_tab_group = new TabGroup();
    ButtonGroup m_mats_btn_group = new ButtonGroup();
    TabGroup m_mats_tab_group = new TabGroup();

    InstantianObjList m_crystal_mat_list_panel_inst = new InstantianObjList();

    /// <summary>
    /// Set from hash_param "cur_matter_type"; SetMatsBtnGroup uses it to pick the tab, and the tab
    /// setters compare it with the selection's type.
    /// </summary>
    int m_cur_matter_type;

    /// <summary>
    /// Both matters are replaced wholesale from hash_param on every redraw; an m_id of -1 hides
    /// their slots and text.
    /// </summary>
    Matter m_cur_selected_matter = new Matter();
    Matter m_cur_target_matter = new Matter();

    /// <summary>
    /// Backing data for the list rows; row indexes at or past Count are drawn as empty slots.
    /// </summary>
    List< Matter > m_own_mat_list = new List< Matter >();

    string m_compose_anim_path = "animation/target_mat_info_root_ef_ui01";

    int m_soul_pos_type;
    int m_parts_buff_type;

    /// <summary>
    /// Row showing the target matter, or null. Every page or tab setup clears it, and only
    /// SetCrystalMatItem sets it again, so it is non-null only after a row for the target has been
    /// drawn.
    /// </summary>
    Transform m_target_matter_tran;
    /// <summary>
    /// Target count before the latest compose, used as the start of the number animation in
    /// SetFontAnim.
    /// </summary>
    int m_target_num_before_compose;

    public override void view_init( Hashtable hash_param )
    {
        base.view_init( hash_param );

        // Must run before any m_ui_container lookup below, since the listed roots are registered
        // here.
        m_ui_container.Prepare( needAddWidgetObj );

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_compose_tab_group.AddTab( m_ui_container[ "forge_compose_page" ].transform );

        m_mats_btn_group.AddButtonInGroup( m_ui_container[ "mats_btn_group" ][ "crystal_mat_tab_btn" ].transform );
        m_mats_btn_group.AddButtonInGroup( m_ui_container[ "mats_btn_group" ][ "material_mat_tab_btn" ].transform );

        m_mats_tab_group.AddTab( m_ui_container[ "mats_tab_group" ][ "crystal_mat_tab_status" ].transform );

        // The trailing arguments set row layout and scrolling; SetDynamic then makes the panel
        // fill rows through SetCrystalMatItem instead of this view creating them.
        m_crystal_mat_list_panel_inst.Init( m_ui_container[ "crystal_mat_list_panel" ].transform, m_ui_container[ "crystal_mat_list_root" ].transform, null, 186.0f, 188.0f, 4, InstantianObjList.ScrollDirection.Vertical, true );
        m_crystal_mat_list_panel_inst.SetDynamic( SetCrystalMatItem );
    }

    public override IEnumerator view_open( Hashtable hash_param )
    {
        UiUtil.SetClickable( m_trans, true );
        m_ui_container[ m_trans ].active = true;
        m_play_tween.Play( true );

        IconCtrl.LoadIcon( m_ui_container[ "crystal_mat_tab_status" ][ "can_compose_status" ].transform, DataUtil.GetIconName( ICON_TYPE.ICON_SMALL_TEXTURE, 22 ), false );

        m_target_matter_tran = null;  

        // page_state is fixed at 0, so the default branch always asks the ForgeCompose controller
        // to build the page.
        int page_state = 0;
        switch( page_state )
        {
            default:
            {
                MsgManager.Broadcast( MsgHelper.Action( "ForgeCompose", "action_forge_compose_page" ), hash_param );
                break;
            }
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Input on the window is turned off while it closes, and the collider returned by
        // SetClickable is switched back on.
        BoxCollider max_box_collider = UiUtil.SetClickable( this.transform, false );
        if( max_box_collider != null )
        {
            max_box_collider.enabled = true;
        }

        // With a tween the window hides through the reverse animation; without one it is hidden at
        // once.
        if( m_play_tween != null )
        {
            m_play_tween.Play( false );
        }
        else
        {
            m_ui_container[ m_trans ].active = false;
        }
        
        yield break;
    }

    public void view_forge_compose_page( Hashtable hash_param )
    {
        SetForgeComposePage( hash_param );
    }

    void SetForgeComposePage( Hashtable hash_param )
    {
        // Stops any repeating UpdateForgeComposePage call left from an earlier open before the
        // page is redrawn.
        this.CancelInvoke("UpdateForgeComposePage");

        m_target_matter_tran = null;

        m_forge_compose_tab_group.SetTab( "forge_compose_page" );

        m_ui_container[ "forge_compose_page" ][ "window_top_root" ][ "title" ].text = DocmData.GetLabel( 49195 );
        m_ui_container[ "forge_compose_page" ][ "forge_compose_title_bg_icon" ].icon = DataUtil.GetIconName( ICON_TYPE.ICON_BG, 5 );

        m_cur_selected_matter = (Matter)hash_param[ "cur_selected_matter" ];
        m_cur_target_matter = (Matter)hash_param[ "cur_target_matter" ];

        SetComposeMatInfoRoot(m_ui_container[ "base_info_root" ][ "compose_mat_info_root" ].transform);

        SetCanComposeStatus();

        SetMatsBtnGroup( hash_param );

        // preview_idx is optional; when present the list is moved to that index after it has been
        // rebuilt by SetMatsBtnGroup.
        if( hash_param.ContainsKey("preview_idx" ) == true)
        {
            int preview_idx = (int)hash_param[ "preview_idx" ];

            m_crystal_mat_list_panel_inst.PreviewIndex( preview_idx );
        }
    }

    void UpdateForgeComposePage()
    {
        // Repeating call that cancels itself once the page is hidden, so it can't keep running
        // after the window closes.
        if( m_ui_container[ "forge_compose_page" ].active == false )
        {
            this.CancelInvoke("UpdateForgeComposePage");
            return;
        }

        return;
    }

    public void view_refresh( Hashtable hash_param )
    {
        // Same redraw order as SetForgeComposePage: slots and footer first, then the list, so that
        // m_target_matter_tran reflects the rebuilt rows.
        m_cur_selected_matter = (Matter)hash_param[ "cur_selected_matter" ];
        m_cur_target_matter = (Matter)hash_param[ "cur_target_matter" ];

        SetComposeMatInfoRoot(m_ui_container[ "base_info_root" ][ "compose_mat_info_root" ].transform);
        SetCanComposeStatus();

        SetMatsBtnGroup( hash_param );

        // With no target row drawn, fall back to preview_idx; otherwise scroll only when the
        // target row is not already in view.
        if( m_target_matter_tran == null )
        {
            if( hash_param.ContainsKey("preview_idx" ) == true)
            {
                int preview_idx = (int)hash_param[ "preview_idx" ];
                m_crystal_mat_list_panel_inst.PreviewIndex( preview_idx );
            }
        }
        else if( !m_crystal_mat_list_panel_inst.CanLookVertical( m_target_matter_tran, 0.0f ) )
        {
            m_crystal_mat_list_panel_inst.LookInVertical( m_target_matter_tran );
        }
        
        // Animates the target row's count; it does nothing when no target row was drawn.
        SetFontAnim( m_target_matter_tran );
    }

    public void view_forging_details_back_btn( Hashtable hash_param )
    {
    
    }

    /// <summary>
    /// Fills four source slots from the selected matter. Slot i shows the matter when m_num &gt; i
    /// and shows the lack state otherwise. For example, m_num 2 fills slots 0 and 1 and marks slots
    /// 2 and 3 as lacking. With no selection, all four slots show the unselect state.
    /// </summary>
    void SetComposeMatInfoRoot( Transform compose_mat_info_root )
    {
        Transform select_mats_info_root = m_ui_container[ compose_mat_info_root ][ "select_mats_info_root" ].transform;
        for( int i = 0 ; i < 4 ; ++i )
        {
            Transform select_mat_info_root = m_ui_container[ select_mats_info_root ][ Util.AddParam( i ) + "mats_info" ].transform;

            if( m_cur_selected_matter.m_id == -1 )
            {
                m_ui_container[ select_mat_info_root ][ "selected_status" ].active = false;
                m_ui_container[ select_mat_info_root ][ "unselect_status" ].active = true;
                m_ui_container[ select_mat_info_root ][ "lack_status" ].active = false;
            }
            else
            {
                if( m_cur_selected_matter.m_num > i )
                {
                    m_ui_container[ select_mat_info_root ][ "selected_status" ].active = true;
                    m_ui_container[ select_mat_info_root ][ "unselect_status" ].active = false;
                    m_ui_container[ select_mat_info_root ][ "lack_status" ].active = false;
                    m_ui_container[ select_mat_info_root ][ "selected_status" ][ "icon" ].icon = m_cur_selected_matter.m_icon_name;
                    m_ui_container[ select_mat_info_root ][ "selected_status" ][ "quality_icon" ].icon = DataUtil.GetIconName( ICON_TYPE.EQUIPMENT_QUALITY, m_cur_selected_matter.m_level );

                    // Soul matters have no quality frame, so the quality icon and background are
                    // hidden for them.
                    if( m_cur_selected_matter.m_matter_type == (int)Matter.MATTER_TYPE.MATTER_TYPE_SOUL )
                    {
                        m_ui_container[ select_mat_info_root ][ "selected_status" ][ "quality_icon" ].active = false;
                        m_ui_container[ select_mat_info_root ][ "selected_status" ][ "bg" ].active = false;
                    }
                }
                else
                {
                    m_ui_container[ select_mat_info_root ][ "selected_status" ].active = false;
                    m_ui_container[ select_mat_info_root ][ "unselect_status" ].active = false;
                    m_ui_container[ select_mat_info_root ][ "lack_status" ].active = true;
                }
            }    
        }

        // The target is shown only when one exists and at least four of the selected matter are
        // owned, the same count the source slots need to be full.
        if( m_cur_target_matter.m_id == -1 || m_cur_selected_matter.m_num < 4 )
        {
            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ].active = false;
            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "unselect_status" ].active = true;
        }
        else
        {
            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ].active = true;
            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "unselect_status" ].active = false;

            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ][ "icon" ].icon = m_cur_target_matter.m_icon_name;
            m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ][ "quality_icon" ].icon = DataUtil.GetIconName( ICON_TYPE.EQUIPMENT_QUALITY, m_cur_target_matter.m_level );
            
            if( m_cur_target_matter.m_matter_type == (int)Matter.MATTER_TYPE.MATTER_TYPE_SOUL )
            {
                m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ][ "quality_icon" ].active = false;
                m_ui_container[ compose_mat_info_root ][ "target_mat_info_root" ][ "selected_status" ][ "bg" ].active = false;
            }
        }

        // The lack label is the default. Owning four or more hides it, and level 6 or higher
        // replaces it with the max-level label, because the second check runs last. Example: level
        // 6 with m_num 2 shows only the max-level label.
        m_ui_container[ compose_mat_info_root ][ "lack_mat_lb" ].active = true;
        m_ui_container[ compose_mat_info_root ][ "max_level_mat_lb" ].active = false;  

        if( m_cur_selected_matter.m_id != -1 && m_cur_selected_matter.m_num >= 4 )
        {
            m_ui_container[ compose_mat_info_root ][ "lack_mat_lb" ].active = false;
        }

        if( m_cur_selected_matter.m_id != -1 && m_cur_selected_matter.m_level >= 6 )
        {
            m_ui_container[ compose_mat_info_root ][ "lack_mat_lb" ].active = false;
            m_ui_container[ compose_mat_info_root ][ "max_level_mat_lb" ].active = true;
        }  

        // Both descriptions use escaped label 43 filled with "level&name". The target line is
        // hidden while fewer than four are owned; with no selection, two fixed labels are shown
        // instead.
        if( m_cur_selected_matter.m_id != -1 && m_cur_target_matter.m_id != -1 )
        {
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "source_mat_desc" ].text = DocmData.GetEscLabel( 43, m_cur_selected_matter.m_level.ToString() + "&" + m_cur_selected_matter.m_name );
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "target_mat_desc" ].text = DocmData.GetEscLabel( 43, m_cur_target_matter.m_level.ToString() + "&" + m_cur_target_matter.m_name );

            if( m_cur_selected_matter.m_num < 4 )
            {
                m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "target_mat_desc" ].active = false;
            }
            else
            {
                m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "target_mat_desc" ].active = true;
            }
        }
        else if( m_cur_selected_matter.m_id != -1 && m_cur_target_matter.m_id == -1 )
        {
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "source_mat_desc" ].text = DocmData.GetEscLabel( 43, m_cur_selected_matter.m_level.ToString() + "&" + m_cur_selected_matter.m_name );
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "target_mat_desc" ].active = false;
        }
        else
        {
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "source_mat_desc" ].text = DocmData.GetLabel( 49241 );
            m_ui_container[ compose_mat_info_root ][ "compose_info" ][ "target_mat_desc" ].text = DocmData.GetLabel( 49242 );
        }


        // Looked up from the root registered in Prepare rather than from the compose_mat_info_root
        // argument; this hides the compose effect that view_ok_compose shows.
        m_ui_container[ "compose_mat_info_root" ][ "target_mat_info_root" ][ "compose_anim_root" ].active = false;
    }

    public void view_help_info_btn( Hashtable hash_param )
    {

    }

    void SetMatsBtnGroup( Hashtable hash_param )
    {
        // Only the crystal and material types pick a tab; any other value leaves the tabs and list
        // as they were.
        m_cur_matter_type = (int)hash_param[ "cur_matter_type" ];

        switch( m_cur_matter_type )
        {
            case (int)Matter.MATTER_TYPE.MATTER_TYPE_CRYSTAL:
            {
                SetCrystalMatTabBtn(  hash_param ); 
                break;
            }

            case (int)Matter.MATTER_TYPE.MATTER_TYPE_MATERIAL:
            {
                SetMaterialMatTabBtn(  hash_param );              
                break;
            }
        }
    }

    /// <summary>
    /// Tab click: rebuild the list for the crystal type, then redraw the slots and footer, because
    /// the tab setter may have cleared the selection.
    /// </summary>
    public void view_crystal_mat_tab_btn( Hashtable hash_param )
    {
        SetCrystalMatTabBtn( hash_param );
        SetComposeMatInfoRoot(m_ui_container[ "base_info_root" ][ "compose_mat_info_root" ].transform);
        SetCanComposeStatus();
    }

    void SetCrystalMatTabBtn( Hashtable hash_param )
    {
        m_mats_btn_group.ClickOnObject( "crystal_mat_tab_btn" );
        m_mats_tab_group.SetTab( "crystal_mat_tab_status" );

        m_cur_matter_type = (int)hash_param[ "cur_matter_type" ];
        m_own_mat_list = (List<Matter>)hash_param[ "own_mat_list" ];

        m_target_matter_tran = null;
        // Switching to a tab of a different matter type drops the selection by setting both ids to
        // -1, so the slots and footer fall back to the empty state.
        if( m_cur_selected_matter.m_id != 0 && m_cur_selected_matter.m_matter_type != m_cur_matter_type )
        {
            m_cur_selected_matter.m_id = m_cur_target_matter.m_id = -1;
        }

        // re_pos defaults to true when the key is absent; only an explicit false keeps the current
        // scroll position.
        bool re_pos = hash_param.ContainsKey("re_pos") == false || (bool)hash_param["re_pos"];

        SetListItem( m_crystal_mat_list_panel_inst, m_own_mat_list.Count, re_pos );

        if( m_own_mat_list.Count > 0 )
        {
            m_ui_container[ "crystal_mat_tab_status" ][ "no_material_status" ].active = false;
        }
        else
        {
            m_ui_container[ "crystal_mat_tab_status" ][ "no_material_status" ].text = DocmData.GetLabel( 49270 );
        }
    }

    /// <summary>
    /// The layer count has a floor of 28 and is rounded up to a multiple of 4 so the last line is
    /// full; extra indexes become empty slots. Examples: 5 gives 28, 30 gives 32, and 0 gives 0.
    /// </summary>
    void SetListItem( InstantianObjList instan, int count, bool re_pos = true )
    {
        int listMaxLayerIdx = 0;
        if( count > 0 )
        {
            if( count <= 28 )
            {
                listMaxLayerIdx = 28;
            }
            else
            {
                listMaxLayerIdx = (count + 3)/4 * 4; 
            }
        }

        instan.SetLayerMaxIdx( listMaxLayerIdx, re_pos );
    }

    /// <summary>
    /// Builds the strings from the saved count up to the current target count inclusive, then saves
    /// the current count as the new start. For example, 2 then 5 gives "2" through "5". If the
    /// count did not rise (5 then 5) a single entry is used, and if it fell the list is empty and
    /// the label text is left unchanged.
    /// </summary>
    public void SetFontAnim( Transform item_tran )
    {
        if( item_tran == null )
        {  
            return;
        }

        UILabel num_desc_ui_label = m_ui_container[ item_tran ][ "num_desc" ].transform.GetComponent< UILabel >();
        MyFontAnimation myFontAnimation = num_desc_ui_label.gameObject.GetComponent<MyFontAnimation>();
        // The animation component is added on first use and reused on later calls.
        if( myFontAnimation == null )
        {
            myFontAnimation = num_desc_ui_label.gameObject.AddComponent<MyFontAnimation>();
        }    

        List<string> numStringContainer = new List<string>();
        for( int i = m_target_num_before_compose; i <= m_cur_target_matter.m_num; i++ )
        {
            numStringContainer.Add( i.ToString() );
        }
        m_target_num_before_compose = m_cur_target_matter.m_num;

        if( numStringContainer.Count > 0 )
        {
            m_ui_container[ item_tran ][ "num_desc" ].text = numStringContainer[ 0 ];
        }
        
        // Starts from the label's current font size; the other numbers set the animation's size
        // and timing.
        myFontAnimation.Init( num_desc_ui_label, num_desc_ui_label.fontSize, 36, 0.2f, numStringContainer, 0.6f );
        myFontAnimation.Play();
    }

    public void view_material_mat_tab_btn( Hashtable hash_param )
    {
        SetMaterialMatTabBtn( hash_param );
        SetComposeMatInfoRoot(m_ui_container[ "base_info_root" ][ "compose_mat_info_root" ].transform);
        SetCanComposeStatus();
    }

    /// <summary>
    /// Uses the same tab, list panel and row callback as the crystal tab; only the highlighted
    /// button and the empty-list label differ.
    /// </summary>
    void SetMaterialMatTabBtn( Hashtable hash_param )
    {
        m_mats_btn_group.ClickOnObject( "material_mat_tab_btn" );
        m_mats_tab_group.SetTab( "crystal_mat_tab_status" );

        m_cur_matter_type = (int)hash_param[ "cur_matter_type" ];

        m_target_matter_tran = null;
        if( m_cur_selected_matter.m_id != 0 && m_cur_selected_matter.m_matter_type != m_cur_matter_type )
        {
            m_cur_selected_matter.m_id = m_cur_target_matter.m_id = -1;
        }

        m_own_mat_list = (List<Matter>)hash_param[ "own_mat_list" ];

        bool re_pos = hash_param.ContainsKey("re_pos") == false || (bool)hash_param["re_pos"];

        SetListItem( m_crystal_mat_list_panel_inst, m_own_mat_list.Count, re_pos );

        if( m_own_mat_list.Count > 0 )
        {
            m_ui_container[ "crystal_mat_tab_status" ][ "no_material_status" ].active = false;
        }
        else
        {
            m_ui_container[ "crystal_mat_tab_status" ][ "no_material_status" ].text = DocmData.GetLabel( 49272 );
        }

    }

    /// <summary>
    /// Picking an item saves the target's count as the animation start, so the next view_refresh
    /// after a compose counts up from it.
    /// </summary>
    public void view__d__d_crystal_mat_item( Hashtable hash_param )
    {
        m_cur_selected_matter = (Matter)hash_param[ "cur_selected_matter" ];
        m_cur_target_matter = (Matter)hash_param[ "cur_target_matter" ];
        m_target_num_before_compose =  m_cur_target_matter.m_num;

        m_own_mat_list = (List<Matter>)hash_param[ "own_mat_list" ];

        SetComposeMatInfoRoot(m_ui_container[ "base_info_root" ][ "compose_mat_info_root" ].transform);

        SetCanComposeStatus();

        bool re_pos = hash_param.ContainsKey("re_pos") == false || (bool)hash_param["re_pos"];
        SetListItem( m_crystal_mat_list_panel_inst, m_own_mat_list.Count, re_pos );
    }

    /// <summary>
    /// Row callback from the list panel; for indexes at or past the owned list it shows the empty
    /// slot.
    /// </summary>
    void SetCrystalMatItem( Transform trans, int index )
    {
        if( index < m_own_mat_list.Count )
        {
            m_ui_container[ trans ][ "mat_root" ].SetTab();

            Matter matter = m_own_mat_list[ index ];

            // Remembers this row as the target's transform, matching on both type and id because
            // ids alone may repeat across types.
            if( m_cur_target_matter.m_matter_type == matter.m_matter_type && m_cur_target_matter.m_id == matter.m_id )
            {
                m_target_matter_tran = trans;
            }

            // The matter type and id are encoded in the row's name through Util.AddParam, so a
            // click on the row carries its matter.
            trans.name = Util.AddParam( matter.m_matter_type ) + Util.AddParam( matter.m_id ) + "crystal_mat_item";
            m_ui_container[ trans ][ "icon" ].icon = matter.m_icon_name;
            m_ui_container[ trans ][ "quality_icon" ].icon = DataUtil.GetIconName( ICON_TYPE.EQUIPMENT_QUALITY, matter.m_level );
            m_ui_container[ trans ][ "level_desc" ].text = DocmData.GetEscLabel( 14, matter.m_level.ToString() );
            m_ui_container[ trans ][ "name_desc" ].text = matter.m_name;

            m_ui_container[ trans ][ "num_desc" ].text = Util.LongValueToCommaString(matter.m_num);

            bool selected_status = false;
            if( m_cur_selected_matter.m_id != -1 && m_cur_selected_matter.m_matter_type == matter.m_matter_type && m_cur_selected_matter.m_id == matter.m_id )
            {
                selected_status = true;
            }

            m_ui_container[ trans ][ "tab_selected_bg" ].active = selected_status;
            m_ui_container[ trans ][ "tab_unselect_bg" ].active = !selected_status;

            if( matter.m_matter_type == (int)Matter.MATTER_TYPE.MATTER_TYPE_SOUL )
            {
                m_ui_container[ trans ][ "quality_icon" ].active = false;
            }

            // A row can compose when four or more are owned and its level is below 6, the same
            // rule SetCanComposeStatus applies to the selection.
            if( matter.m_num >= 4 && matter.m_level < 6 )
            {
                m_ui_container[ trans ][ "cannot_compose_status" ].active = false;
                IconCtrl.LoadIcon( m_ui_container[ trans ][ "can_compose_status" ].transform, DataUtil.GetIconName( ICON_TYPE.ICON_SMALL_TEXTURE, 22 ), false );
            }
            else
            {
                m_ui_container[ trans ][ "can_compose_status" ].active = false;
            }
        }
        else
        {
            m_ui_container[ trans ][ "empty_mat_root" ].SetTab(); 
        }
    }

    /// <summary>
    /// Footer buttons follow the selection: compose is enabled only when a matter is selected, at
    /// least four are owned and its level is below 6. The compose-all state is derived from the
    /// same condition.
    /// </summary>
    void SetCanComposeStatus()
    {
        bool can_compose = false;

        if( m_cur_selected_matter.m_id != -1 && m_cur_selected_matter.m_num >= 4 && m_cur_selected_matter.m_level < 6 )
        {
            can_compose = true;
        }

        m_ui_container[ "forge_compose_page" ][ "footer" ][ "can_compose_status" ].active = can_compose;
        m_ui_container[ "forge_compose_page" ][ "footer" ][ "cannot_compose_status" ].active = !can_compose;
 
        bool can_compose_all = false;
        if( can_compose && m_cur_selected_matter.m_num >= 4 )
        {
            can_compose_all = true;
        }

        m_ui_container[ "forge_compose_page" ][ "footer" ][ "can_compose_all_status" ].active = can_compose_all;
        m_ui_container[ "forge_compose_page" ][ "footer" ][ "cannot_compose_all_status" ].active = !can_compose_all;
    }

    /// <summary>
    /// Shows the effect root and loads the compose animation into it; SetComposeMatInfoRoot hides
    /// the root again on the next redraw.
    /// </summary>
    void view_ok_compose( Hashtable hash_param )
    {
        m_ui_container[ "compose_mat_info_root" ][ "target_mat_info_root" ][ "compose_anim_root" ].active = true;

        Transform compose_anim_root = m_ui_container[ "compose_mat_info_root" ][ "target_mat_info_root" ][ "compose_anim_root" ].transform;
        ResourceManager.LoadAnimation( compose_anim_root, m_compose_anim_path, null );
    }
}
