/*
 * Draws the settings window from tables the controller renders. view_open plays the open tween and
 * SetSettingPage reads every key action_open placed in hash_param, snaps each toggle to its state,
 * fills the language and version labels and stacks the rows. After a toggle, a view_*_switch_btn
 * handler gets a one-key table and calls SetSwitchInfo without is_first, so the knob slides and
 * the button is unclickable until the slide ends. Name-change handlers read input labels and
 * broadcast the name back to the "Setting" controller; widget names here must exist in the
 * container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingView : WindowBaseView
{
    /// <summary>
    /// Open/close tween, a scroll camera for the page content, and tab groups; only the setting tab
    /// group gets a tab in this file.
    /// </summary>
    UIPlayTween m_play_tween;
    CameraView m_setting_camera = null;
    TabGroup m_setting_tab_group = new TabGroup();
    TabGroup m_king_btn_group = new TabGroup();
    TabGroup m_city_btn_group = new TabGroup();

    public SettingView() {}

    #region init functions
    /// <summary>
    /// Widgets the container must prepare before view_init indexes them.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "setting_page"
    };
    
    
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // Must run before any m_ui_container["setting_page"] lookup below.
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets the window's own object, so Play(true) and Play(false) animate this
        // window's open and close.
        m_play_tween.tweenTarget = m_trans.gameObject;

        //common
        m_setting_tab_group.AddTab(m_ui_container["setting_page"].transform);

        // Vertical scrolling for the settings list; SetSettingPage refreshes it on each open.
        m_setting_camera = new CameraView();
        m_setting_camera.Init (m_ui_container["setting_content_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }

    #endregion

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Clicks are enabled and the window activated before the open tween plays.
        UiUtil.SetClickable(this.m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        // page_state is fixed at 0, so the switch always runs SetSettingPage.
        int page_state = 0;
        
        switch( page_state )
        {
        case 0:
            SetSettingPage(hash_param);
            break;
        default:
            break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // The collider returned by SetClickable is switched back on right after clicks are turned
        // off.
        BoxCollider main_box_collider = UiUtil.SetClickable(this.transform, false);
        if (main_box_collider != null) {
            main_box_collider.enabled = true;
        }
        
        // With a tween the reverse play animates the close; without one the window is deactivated
        // at once.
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

    //--------------------------------------------------------------------------

    private void SetSettingPage( Hashtable hash_param )
    {
        // Stops any UpdateSettingPage call still scheduled from an earlier open before the page is
        // rebuilt.
        CancelInvoke("UpdateSettingPage");
        m_setting_camera.UpdateView();

        m_setting_tab_group.SetTab("setting_page");
        m_ui_container["setting_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(47133);

        // Every key is cast directly, so all of them must be present in the table; a missing key
        // unboxes null and throws.
        bool music_turn_on = (bool)hash_param["music_turn_on"];
        bool sound_turn_on = (bool)hash_param["sound_turn_on"];
        bool bubble_turn_on = (bool)hash_param["bubble_turn_on"];
        string version = (string)hash_param["version"];
        PlayerLanguageItem language = (PlayerLanguageItem)hash_param["language"];
        
        // Passing true as is_first gives a zero-length tween, so the knobs snap into place on open
        // instead of sliding.
        SetSwitchInfo (m_ui_container["music_switch_btn"].transform, music_turn_on, true);
        SetSwitchInfo (m_ui_container["sound_switch_btn"].transform, sound_turn_on, true);
        SetSwitchInfo (m_ui_container["bubble_switch_btn"].transform, bubble_turn_on, true);

        bool task_turn_on = (bool)hash_param["task_turn_on"];
        bool rally_war_turn_on = (bool)hash_param["rally_war_turn_on"];
        bool broadcast_turn_on = (bool)hash_param["broadcast_turn_on"];
        bool translate_turn_on = (bool)hash_param["translate_turn_on"];
        bool attack_turn_on = (bool)hash_param["attack_turn_on"];
        bool attack_anim_turn_on = (bool)hash_param["attack_anim_turn_on"];
        bool kvk_event_anim_turn_on = (bool)hash_param["kvk_event_anim_turn_on"];

        // The KVK animation flag drives the widget named show_switch_btn.
        SetSwitchInfo (m_ui_container["show_switch_btn"].transform, kvk_event_anim_turn_on, true);
        SetSwitchInfo (m_ui_container["task_switch_btn"].transform, task_turn_on, true);
        SetSwitchInfo (m_ui_container["rally_war_switch_btn"].transform, rally_war_turn_on, true);
        SetSwitchInfo (m_ui_container["translate_switch_btn"].transform, translate_turn_on, true);
        SetSwitchInfo (m_ui_container["attack_switch_btn"].transform, attack_turn_on, true);
        SetSwitchInfo (m_ui_container["attack_ani_switch_btn"].transform, attack_anim_turn_on, true);
        bool forge_scroll_turn_on = (bool)hash_param["forge_scroll_turn_on"];
        SetSwitchInfo (m_ui_container["forge_scroll_switch_btn"].transform, forge_scroll_turn_on, true);
        bool rally_war_ani_turn_on = (bool)hash_param["rally_war_ani_turn_on"];
        SetSwitchInfo (m_ui_container["rally_war_ani_switch_btn"].transform, rally_war_ani_turn_on, true);
        bool max_map_turn_on = (bool)hash_param["max_map_turn_on"];
        SetSwitchInfo (m_ui_container["max_map_switch_btn"].transform, max_map_turn_on, true);
        m_ui_container["langage_info"]["language_desc"].text = language.m_name;



        m_ui_container["bg_root"].active = false;
        // The version string is inserted into label 47069 through GetEscLabel.
        m_ui_container["footer"]["version_desc"].text = DocmData.GetEscLabel(47069, version);

        // Each call places a row relative to the one before it with a gap of 4, forming one chain
        // from music_root down to langage_info_root; changing a call's order or pair changes the
        // layout of every row after it.
        UiUtil.SetWidgetUpDown (m_ui_container["music_root"].transform, m_ui_container["bubble_info_root"].transform, 4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["bubble_info_root"].transform, m_ui_container["task_info_root"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["task_info_root"].transform, m_ui_container["forge_scroll_info_root"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["forge_scroll_info_root"].transform, m_ui_container["rallywar_root"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["rallywar_root"].transform, m_ui_container["kvk_event_anim_show"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["kvk_event_anim_show"].transform, m_ui_container["max_map_info_root"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["max_map_info_root"].transform, m_ui_container["translate_info_root"].transform,4f, true);
        UiUtil.SetWidgetUpDown (m_ui_container["translate_info_root"].transform, m_ui_container["langage_info_root"].transform,4f, true);

        // The broadcast row is hidden on every open, even though its flag is still sent.
        m_ui_container["broadcast_info_root"].active = false;
    }

    private void UpdateSettingPage()
    {
        // Ends its own scheduled calls once the setting page is no longer active; while active it
        // does nothing.
        if( !m_ui_container["setting_page"].active )
        {
            CancelInvoke("UpdateSettingPage");
            return;
        }

    }

    /// <summary>
    /// The parameter named music_turn_on is the state of whichever switch root is passed. On shows
    /// on_status and moves the knob to x = 50, off shows off_status and moves it to x = -50.
    /// </summary>
    private void SetSwitchInfo(Transform root, bool music_turn_on, bool is_first = false)
    {
        m_ui_container[root]["on_status"].active = music_turn_on;
        m_ui_container[root]["off_status"].active = !music_turn_on;
        
        Vector3 switch_move_dir = !music_turn_on ? Vector3.left : Vector3.right;
        // Duration is 0.2 × init_time: 0 seconds when is_first is true, 0.2 seconds otherwise.
        float init_time = !is_first ? 1.0f : 0f;
        GameObject switch_point = m_ui_container[root]["switch_point_sp"].transform.gameObject;

        // During an animated change the switch cannot be clicked, so a second tap cannot start
        // before the slide ends.
        if (!is_first)
        {
            UiUtil.SetClickable(root, false);
        }

        // The finish callback re-enables clicks in both cases; with a zero duration it runs as
        // soon as the tween completes.
        TweenPosition.Begin(switch_point, 0.2f * init_time, switch_move_dir * 50)
            .SetOnFinished(()=>{
            UiUtil.SetClickable(root, true);
        });
    }


    /// <summary>
    /// Each of these handlers reads one key from the table the controller rendered after a toggle
    /// and animates only that switch.
    /// </summary>
    private void view_music_switch_btn(Hashtable map)
    {
        bool music_turn_on = (bool)map["music_turn_on"];
        SetSwitchInfo (m_ui_container["music_switch_btn"].transform, music_turn_on);
    }

    private void view_show_switch_btn( Hashtable map )
    {
        bool kvk_event_anim_turn_on = (bool)map["kvk_event_anim_turn_on"];
        SetSwitchInfo(m_ui_container["show_switch_btn"].transform, kvk_event_anim_turn_on);
    }


    private void view_sound_switch_btn(Hashtable map)
    {
        bool sound_turn_on = (bool)map["sound_turn_on"];
        SetSwitchInfo (m_ui_container["sound_switch_btn"].transform, sound_turn_on);
    }
    
    private void view_bubble_switch_btn(Hashtable map)
    {
        bool bubble_turn_on = (bool)map["bubble_turn_on"];
        SetSwitchInfo (m_ui_container["bubble_switch_btn"].transform, bubble_turn_on);
    }

    private void view_task_switch_btn(Hashtable map) 
    {
        bool task_turn_on = (bool)map["task_turn_on"];
        SetSwitchInfo( m_ui_container["task_switch_btn"].transform, task_turn_on );
    }

    private void view_rally_war_switch_btn(Hashtable map) 
    {
        bool rally_war_turn_on = (bool)map["rally_war_turn_on"];
        SetSwitchInfo( m_ui_container["rally_war_switch_btn"].transform, rally_war_turn_on );
    }

    private void view_rally_war_ani_switch_btn(Hashtable map) 
    {
        bool rally_war_ani_turn_on = (bool)map["rally_war_ani_turn_on"];
        SetSwitchInfo( m_ui_container["rally_war_ani_switch_btn"].transform, rally_war_ani_turn_on );
    }

    private void view_attack_switch_btn(Hashtable map) 
    {
        bool attack_turn_on = (bool)map["attack_turn_on"];
        SetSwitchInfo( m_ui_container["attack_switch_btn"].transform, attack_turn_on );
    }

    private void view_attack_ani_switch_btn(Hashtable map) 
    {
        bool attack_anim_turn_on = (bool)map["attack_anim_turn_on"];
        SetSwitchInfo( m_ui_container["attack_ani_switch_btn"].transform, attack_anim_turn_on );
    }

    private void view_max_map_switch_btn( Hashtable map )
    {
        bool max_map_turn_on = (bool)map ["max_map_turn_on"];
        SetSwitchInfo(m_ui_container["max_map_switch_btn"].transform, max_map_turn_on);
    }
    
    private void view_broadcast_switch_btn(Hashtable map) {
        bool broadcast_turn_on = (bool)map["broadcast_turn_on"];
        SetSwitchInfo( m_ui_container["broadcast_switch_btn"].transform, broadcast_turn_on );
    }

    private void view_translate_switch_btn(Hashtable map) {
        bool translate_turn_on = (bool)map["translate_turn_on"];
        SetSwitchInfo( m_ui_container["translate_switch_btn"].transform, translate_turn_on );
    }

    private void view_city_switch_btn(Hashtable map) 
    {
        bool city_turn_on = (bool)map["city_turn_on"];
        SetSwitchInfo( m_ui_container["city_switch_btn"].transform, city_turn_on );
    }

    private void view_gift_switch_btn(Hashtable map) 
    {
        bool gift_turn_on = (bool)map["gift_turn_on"];
        SetSwitchInfo( m_ui_container["gift_switch_btn"].transform, gift_turn_on );
    }

    private void view_war_switch_btn(Hashtable map) 
    {
        bool war_turn_on = (bool)map["war_turn_on"];
        SetSwitchInfo( m_ui_container["war_switch_btn"].transform, war_turn_on );
    }

    private void view_forge_scroll_switch_btn(Hashtable map) 
    {
        bool forge_scroll_turn_on = (bool)map["forge_scroll_turn_on"];
        SetSwitchInfo( m_ui_container["forge_scroll_switch_btn"].transform, forge_scroll_turn_on );
    }
    
    public void view_change_btn(Hashtable hash_param)
    {

    }

    public void view_contact_info_btn(Hashtable hash_param)
    {

    }

    /// <summary>
    /// Reads the typed king name and sends it to the controller's action_change_king_name;
    /// view_king_use_btn does the same.
    /// </summary>
    public void view_king_buy_use_btn( Hashtable hash_param )
    {
        string name = m_ui_container["king_name_input_desc"].text;
        
        Hashtable param = new Hashtable();
        param.Add("name", name);
        
        MsgManager.Broadcast(MsgHelper.Action ("Setting", "action_change_king_name"), param);
    }

    public void view_king_use_btn( Hashtable hash_param )
    {
        string name = m_ui_container["king_name_input_desc"].text;
        
        Hashtable param = new Hashtable();
        param.Add("name", name);
        
        MsgManager.Broadcast(MsgHelper.Action ("Setting", "action_change_king_name"), param);
    }

    /// <summary>
    /// Reads the typed city name and sends it to the controller's action_change_city_name;
    /// view_city_use_btn does the same.
    /// </summary>
    public void view_city_buy_use_btn( Hashtable hash_param )
    {
        string name = m_ui_container["city_name_input_desc"].text;
        
        Hashtable param = new Hashtable();
        param.Add("name", name);
        
        MsgManager.Broadcast(MsgHelper.Action ("Setting", "action_change_city_name"), param);
    }

    public void view_city_use_btn( Hashtable hash_param )
    {
        string name = m_ui_container["city_name_input_desc"].text;
        
        Hashtable param = new Hashtable();
        param.Add("name", name);
        
        MsgManager.Broadcast(MsgHelper.Action ("Setting", "action_change_city_name"), param);
    }

    public void view_email_btn(Hashtable hash_param )
    {
        
    }

    public void view_support_btn(Hashtable hash_param )
    {
        
    }
}
