/*
 * Handles the actions of the login options panel. Each button either rewrites login config and
 * re-renders the view, or changes the backend URLs in Meau and broadcasts a system reload. Init
 * hooks GameStartLoad onto the start-load message. Outside release builds, the first start load
 * opens this panel with a game_load flag, and closing the panel then broadcasts system:game_load
 * so that loading continues. Opening the panel sets Meau.GAME_RELOAD, so later start loads go
 * straight to game_load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AMeauCtl : WindowBaseCtl
{
	public UILabel m_label;
	/// <summary>
	/// True when GameStartLoad opened the panel; action_close reads and clears it, so game_load is
	/// broadcast once per such opening.
	/// </summary>
	private bool m_game_load;

	public AMeauCtl()
	{
	}

	public static void Init()
	{
		MsgManager.AddListener("system:game_start_load", GameStartLoad);
	}
	
	public override IEnumerator action_open (Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		Meau.GAME_RELOAD = true;
		m_game_load = false;
		if (hash_param.ContainsKey("game_load")) {
			// The value is cast directly, so it must be a boxed bool.
			m_game_load = (bool)hash_param ["game_load"];
		}
		RenderView(hash_param);
	}

	public override IEnumerator action_close (Hashtable map)
	{
		if (m_game_load) {
			m_game_load = false;
			MsgManager.Broadcast ("system:game_load", new Hashtable ());
		}
		RenderView(map);
		yield break;
	}

	IEnumerator action_return_btn (Hashtable map)
	{
		// Closing goes through the message bus to this plugin's own action_close, so the game_load
		// check there still runs.
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
		yield break;
	}
		
	private IEnumerator action_skip_btn (Hashtable map)
	{
		Const.BACKSTAGE_SELECT = 0;
		Meau.USE_MEAU_PARAM = false;
        Meau.s_help_url = "http://203.0.113.10:9090/op.example/help_sys/index_de.php?";
        MsgManager.Broadcast (MsgHelper.Action ("system", "reload"), null);
		yield break;
	}

	private IEnumerator action_login_original_btn (Hashtable map)
	{
		Meau.USE_MEAU_PARAM = false;
		MsgManager.Broadcast (MsgHelper.Action ("system", "reload"), null);
		yield break;
	}

	private IEnumerator action_svr_use_btn_e (Hashtable map)
	{
		// With WITH_ENCRYPT off, only the help, static and purchase URLs are replaced; the server,
		// rank, chat and account URLs keep whatever values they had.
		if (Const.WITH_ENCRYPT) {
			Meau.s_help_url = "http://help.example:9090/warages/";
			Meau.s_server_url = "http://test.example:9090/module=test_group_hu/";
			Meau.m_rank_url = "http://test.example:9090/module=test_group_rank/";
			Meau.s_static_url = "http://static.example:9090/op.example/test_group_op_sys/pro_sys/index_android_en.php?";
			Meau.s_iap_url = "http://test.example:9090/module=test_group_purchase_check/";
			Meau.s_chat_url = "http://test.example:9090/module=test_group_chat_svr/";
			Meau.s_account_url ="http://static.example:9090/op.example/test_group_account_sys/account/index_en.php?";
		} else {
			Meau.s_help_url = "http://help.example:9090/warages/";
			Meau.s_static_url = "http://test-group-pro.example:9090/op.example/test_group_op_sys/pro_sys/index_android_de.php?";
			Meau.s_iap_url = "http://test-group.example:9090/module=test_group_purchase_check/";
		}
		// Each of the three backend buttons sets BACKSTAGE_SELECT to its own value (0, 1 or 2)
		// before broadcasting the same system reload.
		Const.BACKSTAGE_SELECT = 1;
		Meau.USE_MEAU_PARAM = true;
		MsgManager.Broadcast (MsgHelper.Action ("system", "reload"), null);
		yield break;
	}


	private IEnumerator action_test_use_btn_e (Hashtable map)
	{
		if (Const.WITH_ENCRYPT) {
			Meau.s_help_url = "http://help.example:9090/warages/";
			Meau.s_static_url = "http://num-group-pro.example:9090/op.example/num_group_op_sys/pro_sys/index_android_en.php?";
			Meau.s_iap_url = "http://num-group.example:9090/module=num_group_purchase_check/";
		} else {
			Meau.s_help_url = "http://help.example:9090/warages/";
			Meau.s_static_url = "http://num-group-pro.example:9090/op.example/num_group_op_sys/pro_sys/index_android_de.php?";
			Meau.s_iap_url = "http://num-group.example:9090/module=num_group_purchase_check/";
		}
		Const.BACKSTAGE_SELECT = 2;
		Meau.USE_MEAU_PARAM = true;
		MsgManager.Broadcast (MsgHelper.Action ("system", "reload"), null);
		yield break;
	}

	private IEnumerator action_hide_pos_btn (Hashtable map)
	{
		yield break;
	}

	private IEnumerator action_show_pos_btn (Hashtable map)
	{
		yield break;
	}

	private IEnumerator action_custom_json_btn (Hashtable map)
	{
		if (m_label == null) {
			Debug.LogError (string.Empty);
			yield break;
		}
		// Puts the raw custom_avatar field of the svr_player table into m_label, or a notice when
		// the field is absent.
		DataTable table = DataManager.GetTable ("svr_player");
		if (table.m_data.HasField ("custom_avatar")) {
			m_label.text = table.m_data ["custom_avatar"].ToString ();
		} else {
			m_label.text = "svr_player has not field custom_avatar";
		}
		yield break;
	}

	private IEnumerator action_get_token_btn (Hashtable map)
	{
		RenderView(map);
		yield break;
	}

	public static void GameStartLoad(Hashtable map)
	{
		// In release builds the panel is never opened here, and loading continues directly.
		if (!Const.IS_RELEASE) {
			if (Meau.GAME_RELOAD) {
				MsgManager.Broadcast ("system:game_load", new Hashtable ());
			} else {
				Meau.GAME_RELOAD = true;
				Hashtable hash_param = new Hashtable();
				hash_param.Add("game_load", true);
				MsgManager.Broadcast (MsgHelper.Action ("AMeau", "action_open"), hash_param);
			}
		} else {
			MsgManager.Broadcast ("system:game_load", new Hashtable ());
		}
	}

    public IEnumerator action_set_uid_btn (Hashtable hash_param)
    {
        string uid_str = (string)hash_param["login_uid_desc"];
        int uid = 0;
        Hashtable param = new Hashtable();

        param.Add("status", 0);
        // Only whole numbers above zero pass; "abc", "0" and "-5" all reach the format error.
        if (int.TryParse(uid_str, out uid) && uid > 0)
        {
            // Entering the UID that is already stored opens an error panel instead of rewriting
            // the config.
            if (uid != ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY))
            {
                // The config is written before RenderView so that the view, which reads these
                // fields back from config, shows the new UID.
                ConfigUtil.ModifyField(ConfigType.IS_ACCOUNT_REPLACE, new JSONObject(false));
                ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(true));
                ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(uid));
                RenderView(hash_param); ;
            }
            else
            {
                param.Add("content", "UID没有发生变化");
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
            }
        }
        else
        {
            param.Add("content", "输入的UID格式不正确(全数字并且大于0，不做其他验证)。");
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
        }
        yield break;
    }

    /// <summary>
    /// Returns to the normal account flow: account replacement and quick login are both turned off,
    /// and the stored UID is reset to 0.
    /// </summary>
    public IEnumerator action_clear_uid_btn(Hashtable hash_param)
    {
        ConfigUtil.ModifyField(ConfigType.IS_ACCOUNT_REPLACE, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_new_account_btn(Hashtable hash_param)
    {
        // Quick login is turned off before AccountUtil.ReplaceAccount runs; IS_ACCOUNT_REPLACE is
        // left untouched here.
        ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
        AccountUtil.ReplaceAccount();
        RenderView(hash_param);
        yield break;
    }
}
