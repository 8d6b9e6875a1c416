/*
 * Runs the settings window's controller side. action_open reads the player detail, two items, the
 * chosen language, the client version and every on/off flag from ConfigUtil into the shared
 * hash_param, then renders it so the view can draw the whole page in one pass. Each *_switch_btn
 * action reads one flag, inverts it, stores it through a SettingModel switch call, then clears
 * hash_param and renders a table holding only that flag, keyed the way the matching view handler
 * reads it. Other actions broadcast messages to open the language picker, contact or error
 * windows, build support mail URIs, or check a new king or city name and send it to the server.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controller half of the settings window; keys added to hash_param here must match the keys
/// SettingView casts, or the view's unboxing fails.
/// </summary>
public class SettingCtl : WindowBaseCtl
{
    public SettingCtl() {}

    /// <summary>
    /// Adds nothing to the base initialisation; it only waits for the base coroutine to finish.
    /// </summary>
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    /// <summary>
    /// The base open runs to completion first, so everything below is read after the window is
    /// opened and just before the first render.
    /// </summary>
    public override IEnumerator action_open( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_open(hash_param));

        PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail();
        // Both items are passed to the view unchanged; this file only reads them by id and
        // forwards them.
        Item item_ch_king_name = ItemModel.GetItemById (6);
        Item item_ch_city_name = ItemModel.GetItemById (8);

        bool music_turn_on = ConfigUtil.GetBoolField(ConfigType.MUSIC);
        bool sound_turn_on = ConfigUtil.GetBoolField(ConfigType.SOUND);
        bool bubble_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BUBBLE);
        int language_id = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        // The stored language id is resolved to a PlayerLanguageItem here because the view shows
        // its m_name.
        PlayerLanguageItem language = SettingModel.GetPlayerLanguageById (language_id);
        
        // Formatted with one decimal place, so a version value of 2 becomes "2.0" and 1.5 stays
        // "1.5".
        string version = Const.CLIENT_VERSION.ToString("0.0");

        // The incoming table is emptied so only the keys below reach the view; SetSettingPage
        // casts every one of them, so a key left out would unbox null and throw.
        ClearParam(hash_param);
        AddParam(hash_param, "user_info", user_info);
        AddParam(hash_param, "item_ch_king_name", item_ch_king_name);
        AddParam(hash_param, "item_ch_city_name", item_ch_city_name);
        AddParam(hash_param, "language", language);
        AddParam(hash_param, "music_turn_on", music_turn_on);
        AddParam(hash_param, "sound_turn_on", sound_turn_on);
        AddParam(hash_param, "bubble_turn_on", bubble_turn_on);
        AddParam(hash_param, "version", version);
        // These flags are read after the first group is added; the order does not matter to the
        // view, which looks each key up by name.
        bool task_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_TASK);
        bool rally_war_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_RALLY_WAR);
        bool broadcast_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BROADCAST);
        bool translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
        bool attack_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_ATTACK);
        bool attack_anim_turn_on = ConfigUtil.GetBoolField(ConfigType.ATTACK_ANIMATION);
        bool kvk_event_anim_turn_on = ConfigUtil.GetBoolField(ConfigType.KVK_EVNT_ANIM_OPEN);


        AddParam(hash_param, "kvk_event_anim_turn_on", kvk_event_anim_turn_on);
        AddParam(hash_param, "task_turn_on", task_turn_on);
        AddParam(hash_param, "rally_war_turn_on", rally_war_turn_on);
        AddParam(hash_param, "broadcast_turn_on", broadcast_turn_on);
        AddParam(hash_param, "translate_turn_on", translate_turn_on);
        AddParam(hash_param, "attack_turn_on", attack_turn_on);
        AddParam(hash_param, "attack_anim_turn_on", attack_anim_turn_on);
        bool forge_scroll_turn_on = ConfigUtil.GetBoolField(ConfigType.FORGE_SCROLL_NUM);
        AddParam(hash_param, "forge_scroll_turn_on", forge_scroll_turn_on);
        bool rally_war_ani_turn_on = ConfigUtil.GetBoolField(ConfigType.RALLY_WAR_ANIMATION);
        AddParam(hash_param, "rally_war_ani_turn_on", rally_war_ani_turn_on);
        bool max_map_turn_on = ConfigUtil.GetBoolField(ConfigType.MAX_MAP);
        AddParam (hash_param, "max_map_turn_on", max_map_turn_on);

        // One render with the full table, which the view uses to set every toggle instantly and
        // lay out the rows.
        RenderView(hash_param);
    }

    public override IEnumerator action_close( Hashtable hash_param )
    {
        // Base close runs first; the same table is then rendered so the view can play its close
        // tween.
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // Closing goes through the message manager under the "Setting" plugin name instead of
        // calling action_close directly, so it follows the same route as any other close request.
        MsgManager.Broadcast(MsgHelper.Action("Setting", "action_close"), null);
        yield break;
    }

	/// <summary>
	/// Toggle pattern shared by every *_switch_btn action: read the stored flag, invert it, persist
	/// it, then render only the new value. For example a stored true becomes false,
	/// SwitchMusic(false) is called, and the view receives {"music_turn_on": false}.
	/// </summary>
	public IEnumerator action_music_switch_btn( Hashtable hash_param )
	{
        bool music_turn_on = ConfigUtil.GetBoolField(ConfigType.MUSIC);
        Debuger.LogWarning ("music: " + music_turn_on);
        music_turn_on = !music_turn_on;
        SettingModel.SwitchMusic(music_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "music_turn_on", music_turn_on);
        RenderView(hash_param);
        yield break;
	}

    /// <summary>
    /// Toggles the KVK event animation flag; the view shows it on the widget named show_switch_btn.
    /// </summary>
    public IEnumerator action_show_switch_btn( Hashtable hash_param )
    {
        bool kvk_event_anim_turn_on = ConfigUtil.GetBoolField(ConfigType.KVK_EVNT_ANIM_OPEN);
        Debuger.LogWarning("music: " + kvk_event_anim_turn_on);
        kvk_event_anim_turn_on = !kvk_event_anim_turn_on;
        SettingModel.SwitchKvkAnim(kvk_event_anim_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "kvk_event_anim_turn_on", kvk_event_anim_turn_on);
        RenderView(hash_param);
        yield break;
    }

	public IEnumerator action_sound_switch_btn( Hashtable hash_param )
	{
        bool sound_turn_on = ConfigUtil.GetBoolField(ConfigType.SOUND);
        Debuger.LogWarning("sound: " + sound_turn_on);
        sound_turn_on = !sound_turn_on;
        SettingModel.SwitchSound(sound_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "sound_turn_on", sound_turn_on);
        RenderView(hash_param);
        yield break;
	}
    
    public IEnumerator action_bubble_switch_btn( Hashtable hash_param )
    {
        bool bubble_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BUBBLE);
        bubble_turn_on = !bubble_turn_on;
        SettingModel.SwitchBubble(bubble_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "bubble_turn_on", bubble_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_task_switch_btn(Hashtable hash_param) 
    {
        bool task_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_TASK);
        task_turn_on = !task_turn_on;
        // PopTipsCtl's task list is emptied before the flag is stored, whichever direction the
        // switch goes.
        PopTipsCtl.ClearTaskList();
        SettingModel.SwitchTask(task_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "task_turn_on", task_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_rally_war_switch_btn(Hashtable hash_param) 
    {
        bool rally_war_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_RALLY_WAR);
        rally_war_turn_on = !rally_war_turn_on;
        SettingModel.SwitchRallyWar(rally_war_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "rally_war_turn_on", rally_war_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_attack_switch_btn(Hashtable hash_param) 
    {
        // Same toggle pattern; this flag is read at open time but rendered by its own view handler
        // here.
        bool attack_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_ATTACK);
        attack_turn_on = !attack_turn_on;
        SettingModel.SwitchAttack(attack_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "attack_turn_on", attack_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_attack_ani_switch_btn(Hashtable hash_param) 
    {
        bool attack_anim_turn_on = ConfigUtil.GetBoolField(ConfigType.ATTACK_ANIMATION);
        attack_anim_turn_on = !attack_anim_turn_on;
        SettingModel.SwitchAttackAnim(attack_anim_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "attack_anim_turn_on", attack_anim_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_rally_war_ani_switch_btn(Hashtable hash_param) 
    {
        bool rally_war_ani_turn_on = ConfigUtil.GetBoolField(ConfigType.RALLY_WAR_ANIMATION);
        rally_war_ani_turn_on = !rally_war_ani_turn_on;
        SettingModel.SwitchRallyWarAni(rally_war_ani_turn_on);
        
        ClearParam(hash_param);
        AddParam(hash_param, "rally_war_ani_turn_on", rally_war_ani_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_max_map_switch_btn( Hashtable hash_param)
    {
        bool max_map_turn_on = ConfigUtil.GetBoolField(ConfigType.MAX_MAP);
        max_map_turn_on = !max_map_turn_on;
        // The stored flag is MAX_MAP while the model call is SwitchMapMax; the view key is
        // max_map_turn_on.
        SettingModel.SwitchMapMax (max_map_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "max_map_turn_on", max_map_turn_on);
        RenderView(hash_param);
        yield break;
    }
    
    public IEnumerator action_broadcast_switch_btn(Hashtable hash_param) 
    {
        bool broadcast_turn_on = ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BROADCAST);
        broadcast_turn_on = !broadcast_turn_on;
        // Pending medium broadcasts are cleared before the flag changes, in both directions; the
        // view hides the broadcast row on open.
        BroadcastModel.ClearMediumBroadcastList();
        SettingModel.SwitchBroadcast(broadcast_turn_on);
        
        ClearParam(hash_param);
        AddParam(hash_param, "broadcast_turn_on", broadcast_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_translate_switch_btn(Hashtable hash_param) 
    {
        bool translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
        translate_turn_on = !translate_turn_on;
        SettingModel.SwitchTranslate(translate_turn_on);

        ClearParam(hash_param);
        AddParam(hash_param, "translate_turn_on", translate_turn_on);
        RenderView(hash_param);
        yield break;
    }

	/// <summary>
	/// Opens the language picker and hands it a callback that re-sends action_open to this plugin
	/// with status SETTING_PAGE, so the settings page reopens with the newly chosen language after
	/// selection.
	/// </summary>
	public IEnumerator action_change_btn(Hashtable hash_param)
	{
        Hashtable param = new Hashtable ();
        Hashtable callback_param = new Hashtable ();

        callback_param.Add ("status", (int)ViewState.SETTING_PAGE);

        param.Add ("callback", MsgHelper.Action (m_cur_plugin, "action_open"));
        param.Add ("callback_param", callback_param);
        
        MsgManager.Broadcast(MsgHelper.Action ("SettingSelectLanguage", "action_open"), param);
		yield break;
	}
    
    /// <summary>
    /// Same toggle pattern for the forge scroll flag, stored under FORGE_SCROLL_NUM.
    /// </summary>
    public IEnumerator action_forge_scroll_switch_btn(Hashtable hash_param) 
    {
        bool forge_scroll_turn_on = ConfigUtil.GetBoolField(ConfigType.FORGE_SCROLL_NUM);
        
        forge_scroll_turn_on = !forge_scroll_turn_on;
        SettingModel.SwitchForgeScroll(forge_scroll_turn_on);
        
        ClearParam(hash_param);
        AddParam(hash_param, "forge_scroll_turn_on", forge_scroll_turn_on);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_contact_info_btn(Hashtable hash_param)
    {
        // Opens the contact window with no parameters.
        MsgManager.Broadcast(MsgHelper.Action ("HeroSettingContact", "action_open"),null);
        yield break;	
    }


    /// <summary>
    /// These four name buttons only render an emptied table; the view's handler with the same
    /// suffix reads the typed name and broadcasts action_change_king_name or
    /// action_change_city_name back to this controller.
    /// </summary>
    public IEnumerator action_king_buy_use_btn( Hashtable hash_param )
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_king_use_btn( Hashtable hash_param )
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_city_buy_use_btn( Hashtable hash_param )
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_city_use_btn( Hashtable hash_param )
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_email_btn( Hashtable hash_param )
    {
        // Game time is taken as seconds since the Unix epoch, so a GameTime of 86400 gives one day
        // past it; no time zone conversion is applied before formatting.
        DateTime startTime = new DateTime(1970,1,1);   
        startTime = startTime.AddSeconds(TimerManager.GameTime());

        // The support address is chosen per server id.
        string mail_addr = MailModel.GetSupportMailAddress(UserData.GetServerId());
        string val = string.Empty;
        HelpItem hi = MailModel.GetSupportMailInfo();
        // Builds a mailto URI whose subject is the help item's title and whose body starts with
        // player, city, server, user, device, account, time and game-centre identifiers, followed
        // by the help item's content.
        val = "mailto:" + mail_addr + "?&subject=";
        val += hi.m_title + "&body=";

        BaseBasic city_base = UserData.GetBaseBasic();
        // CID is the city's map coordinate turned into an id by CityModel.CoordToId.
        val += "\n\n\nfrom:" + UserData.GetUserName() 
            + "    (" + city_base.m_name + ")    "
            + "CID:" + CityModel.CoordToId(city_base.m_coord)
            + ", SID:" + UserData.GetServerId() 
            + ", UID:" + UserData.GetUserId()
            + ", DID:" + Util.GetDeviceId()
            + ", ACCOUNT:" + AccountUtil.AccountMail
            + ", time:" + startTime.ToString("yyyy-MM-dd HH:mm:ss")
            + ", GID:" + CGameCenter.GetLocalUser() +"\n";
        
        val += hi.m_content;

        Debug.Log("val = " + val);
        
        // EscapeUriString percent-encodes spaces and line breaks so the platform can open the
        // string as a URI in the mail client.
        Application.OpenURL(System.Uri.EscapeUriString(val));

        // Yields one value and then ends, so the coroutine finishes on the next step.
        yield return false;
    }

    /// <summary>
    /// Same as action_email_btn but uses the charge address and help item, and appends the most
    /// recent local in-app purchase record after the content.
    /// </summary>
    public IEnumerator action_support_btn( Hashtable hash_param )
    {
        DateTime startTime = new DateTime(1970,1,1);   
        startTime = startTime.AddSeconds(TimerManager.GameTime());

        string charge_mail_addr = MailModel.GetChargeMailAddress(UserData.GetServerId());
        string iap_val = string.Empty;
        HelpItem hi = MailModel.GetChargeMailInfo();
        BaseBasic bb = UserData.GetBaseBasic();
        // The identifier fields are appended in several steps; their order here is the order they
        // appear in the mail body.
        iap_val = "mailto:" + charge_mail_addr + "?&subject=" + hi.m_title + "&body=";
        iap_val += UserData.GetUserName() 
            + "    (" + bb.m_name + ")    " + "CID:" + CityModel.CoordToId(bb.m_coord);
        iap_val += ", SID:" + UserData.GetServerId( )+ ", UID:" + UserData.GetUserId();
        iap_val += ", GID:" + CGameCenter.GetLocalUser() +"\n";
        iap_val += ", DID:" + Util.GetDeviceId();
        iap_val += ", ACCOUNT:" + AccountUtil.AccountMail;
        iap_val += ", time:" + startTime.ToString("yyyy-MM-dd HH:mm:ss");
        iap_val += hi.m_content + "\n";
        iap_val +=  IapPurchase.GetRecentLocalIap();
        Debug.Log("iap_val = " + iap_val);
        Application.OpenURL(System.Uri.EscapeUriString(iap_val));

        yield return false;
    }

    //--------------------------------------------------------------------------

    private IEnumerator action_change_king_name( Hashtable map )
    {
        // The name comes from the table the view broadcasts under the key "name".
        string name = (string)map["name"];

        // Re-submitting the current name is rejected before any validation or network call.
        if( name == UserData.GetUserName() )
        {
            SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
            yield break;
        }

        // Empty, too short and special-character results all show the same message; the none
        // result sends the request; any other result falls to default and shows nothing.
        EnumErrType err_type = Util.CheckInputName( name, 3 );
        switch( err_type )
        {
            case EnumErrType.name_empty_err:
            case EnumErrType.name_short_err:
            case EnumErrType.name_sp_char_err:
                SetErrorWindow(DocmData.GetErrorDesc(10008));
                break;
            case EnumErrType.none:
                MdNetParam net_param = UserData.ChangePlayerName( name );
                // Waits for the server reply; only an error code of 0 reopens the window so it
                // redraws with the new name, and any other code ends silently here.
                yield return StartCoroutine(NetProtocol.SyncRequest( net_param ));
                int err_code = NetProtocol.GetErrCode( net_param );
                if( err_code == 0 )
                {
                    MsgManager.Broadcast( MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable() );
                }
			    break;
            default:
                break;
        }
    }

    private IEnumerator action_change_city_name( Hashtable map )
    {
        string name = (string)map["name"];
        
        // Compared against the current base name rather than the player name.
        if( name == UserData.GetBaseBasic().m_name )
        {
            SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
            yield break;
        }

        // Same validation and request flow as the king name, but through UserData.ChangeBaseName.
        EnumErrType err_type = Util.CheckInputName( name, 3 );
        switch( err_type )
        {
        case EnumErrType.name_empty_err:
        case EnumErrType.name_short_err:
        case EnumErrType.name_sp_char_err:
            SetErrorWindow(DocmData.GetErrorDesc(10008));
            break;
        case EnumErrType.none:
            MdNetParam net_param = UserData.ChangeBaseName( name );
            yield return StartCoroutine(NetProtocol.SyncRequest( net_param ));
            int err_code = NetProtocol.GetErrCode( net_param );
            if( err_code == 0 )
            {
                MsgManager.Broadcast( MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable() );
            }
            break;
        default:
            break;
        }
    }


    //--------------------------------------------------------------------------
    #region common message error
    private void SetErrorWindow(string content, int status = 0)
    {
        // Error window parameters: status defaults to 0 and content is the already looked-up text.
        Hashtable param = new Hashtable();
        param.Add("status", status);
        param.Add("content", content);
        
        MsgManager.Broadcast(MsgHelper.Action ("Error", "action_open"), param);
    }
    #endregion
}
