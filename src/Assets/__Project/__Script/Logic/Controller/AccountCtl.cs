/*
 * Runs the account window. On open it asks the server for the account status, then picks the page
 * to show and fills the hash table that RenderView passes to the view. Button actions mostly open
 * other windows by broadcasting an action name built from a plugin constant and an action
 * constant. That broadcast carries a small Hashtable naming the page_state, and sometimes callback
 * action names that route back to this plugin. The static handler registered by Init reacts to
 * account status updates on its own, without an open instance. Status updates are handled only
 * after Init has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#region ClassDescription
//class name	: AccountCtl
//description	: 账号系统页
#endregion

public class AccountCtl : WindowBaseCtl
{

	/// <summary>
	/// Passed unchanged as "status" into the change-account popup; nothing in this class assigns
	/// it, so it keeps the int default of 0.
	/// </summary>
	int m_btn_tab_status;
	///////////////////////////////////////////////
    public AccountCtl()
    {

    }
	///////////////////////////////////////////////localize
	///////////////////////////////////////////////init
	public static void Init()
	{
		// Registers the static handler for the data-layer account status update message; because
		// the handler is static it fires whether or not this window is open.
		MsgManager.AddListener(MsgHelper.Action(MsgHandlerTypes.DATA,		MsgHelper.ACTION_OP_ACCOUNT_STATUS_UPDATE		),action_op_account_status_update);
	}

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}
	public override IEnumerator action_open(Hashtable hash_param)
	{
		// The base open finishes first, so the window is set up before the status request is sent.
		yield return StartCoroutine(base.action_open(hash_param));

		// < 获取账号状态
		MdNetParam mdnp = AccountModel.RequestAccountStatus();
		// Yielding on SyncRequest means the code below runs only after the reply has arrived and
		// AccountModel holds the fresh status.
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		// Any non-zero error code hides the window and stops without rendering, so no page is
		// shown after a failed request.
		if (err_code != 0)
		{
			Util.SetActive(this.gameObject, false);
			yield break;
		}

		// A page_state supplied by the caller wins and skips the status-based choice, so none of
		// the login-page fields below are added on that path.
		if (hash_param.ContainsKey("page_state") == true)//已经赋值
		{
			AddParam(hash_param, "page_state", hash_param["page_state"]); ;
		}
		else
		{
			//账号系统
			if (AccountModel.AccountLoginStatus == (int)ACCOUNT_TYPE.LOGIN_STATUS)
			{
				//登录
				AddParam(hash_param, "page_state", ACCOUNT_TYPE.LOGIN_PAGE_TYPE);
				//帐户信息
				AddParam(hash_param, "account_info", AccountModel.GetAccountInfo());
				//主堡等级
			int castle_level = BuildingModel.GetMaxLevelByFunction(Const.STATIC_FUNC_ID.CASTLE);
				// Highest level among buildings with the castle function id; the view shows it
				// next to the player name.
				AddParam(hash_param, "castle_level", castle_level);
				//服务器id
				int svr_id = PlayerModel.GetSelfPlayerDetail().m_svr_id;
				AddParam(hash_param, "svr_id", svr_id);
				//服务器名称
				string svr_name = string.Empty;
				// world_data starts as a fresh default and is filled by ref; when no world matches
				// svr_id, svr_name keeps its initial value.
				DocmBaseData.World world_data = new DocmBaseData.World();
				if(DocmData.TryGetWorldById(svr_id, ref world_data) == true)
				{
					svr_name = world_data.svr_name;
				}
				AddParam(hash_param, "svr_name", svr_name);
			}
			else
			{
				// Every other login status shows the account page, which reads only page_state
				// from the table.
				AddParam(hash_param, "page_state", ACCOUNT_TYPE.ACCOUNT_PAGE_TYPE);
			}
		}

		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		// Renders after the base close so the view's close step runs once the base has finished.
		RenderView(hash_param);
	}

	/// <summary>
	/// Statuses are tested in order. Login overdue opens an error dialog whose OK routes to
	/// action_err_reload_callback, and logout overdue opens one whose OK routes to
	/// action_err_quit_callback. A logout with the reload flag set clears the flag first, so this
	/// branch fires once per setting of the flag. It then either clears a stored account whose
	/// registration has aged past the limit or reopens this window.
	/// </summary>
	private static void action_op_account_status_update(Hashtable hash_param)
	{
		if (AccountModel.AccountLoginStatus == (int)ACCOUNT_TYPE.LOGIN_OVERDUE_STATUS)
		{
			Hashtable param = new Hashtable()
				{
					{"content",		DocmData.GetErrorDesc(40016)},
					{"ok_callback",	MsgHelper.Action(ACCOUNT_PLUGIN.ACCOUNT, ACTION.ACTION_ERR_RELOAD_CALLBACK)},
				};
			MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), param);
		}
		else if (AccountModel.AccountLoginStatus == (int)ACCOUNT_TYPE.LOGOUT_OVERDUE_STATUS)
		{
			Hashtable param = new Hashtable()
				{
					{"content",		DocmData.GetErrorDesc(40017)},
					{"ok_callback",	MsgHelper.Action(ACCOUNT_PLUGIN.ACCOUNT, ACTION.ACTION_ERR_QUIT_CALLBACK)},
				};
			MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), param);
		}
		else if ((AccountModel.AccountLoginStatus == (int)ACCOUNT_TYPE.LOGOUT_STATUS
				&& AccountModel.AccountReload == true))
		{
			AccountModel.AccountReload = false;

			// Age of the stored registration in game time; e.g. GameTime 5000 minus registration
			// time 1000 gives 4000, which clears the account with a limit of 3600 but reopens the
			// window with a limit of 4000, since the test is strictly greater.
			long time = TimerManager.GameTime() - AccountUtil.AccointRegistTime;
			if (time > AccountModel.AccountRegistOverdueTime)//如果注册账户 已经失效
			{
				AccountUtil.ClearAccount();
			}
			else
			{
				// Reopens this window with no preset page_state.
				MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_PLUGIN.ACCOUNT, ACTION.ACTION_OPEN), null);
			}
		}
	}

	public IEnumerator action_err_reload_callback(Hashtable hash_param)
	{
		// Reached through the ok_callback action name set by the overdue dialogs in
		// action_op_account_status_update.
		MsgManager.Broadcast(MsgHelper.Action(SYSTEM_PLUGIN.SYSTEM, ACTION.RELOAD), null);
		yield break;
	}
	public IEnumerator action_err_quit_callback(Hashtable hash_param)
	{
		AccountUtil.Quit();
		yield break;
	}
	public IEnumerator action_err_close_callback(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(SYSTEM_PLUGIN.SYSTEM, ACTION.RELOAD), null);
		yield break;
	}

	public IEnumerator action_account_back_btn(Hashtable hash_param)
	{
		// Closes this window by broadcasting the close action for its own plugin, so the close
		// goes through the same message path as any other window close.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_create_btn(Hashtable hash_param)
	{
		// The create, bind and login buttons all open the input window and differ only in the
		// page_state they ask it to show.
		Hashtable param = new Hashtable()
		{
			{"page_state", ACCOUNT_INPUT_TYPE.REGIST_PAGE_TYPE},
		};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_INPUT_PLUGIN.ACCOUNT_INPUT, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_bind_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable()
		{
			{"page_state", ACCOUNT_INPUT_TYPE.BINGDING_PAGE_TYPE},
		};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_INPUT_PLUGIN.ACCOUNT_INPUT, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_login_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable()
		{
			{"page_state", ACCOUNT_INPUT_TYPE.LOGIN_PAGE_TYPE},
		};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_INPUT_PLUGIN.ACCOUNT_INPUT, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_login_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_change_password_btn(Hashtable hash_param)
	{
		MdNetParam mdnp = AccountModel.RequestChangePassword();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		// On a failed password-change request the coroutine ends with no popup and no render.
		if (err_code != 0)
		{
			yield break;
		}

		// Tips popup whose single button just closes the popup again.
		Hashtable param = new Hashtable()
			{
				{"page_state",		ACCOUNT_POP_TYPE.TIPS_PAGE_TYPE},
				{"center_desc",		DocmData.GetLabel(62030)},
				{"title_desc",		DocmData.GetLabel(62029)},

				{"center_btn_desc",		DocmData.GetLabel(62031)},
				{"center_btn_callback",	MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_CLOSE)},
			};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
	}

	public IEnumerator action_change_account_btn(Hashtable hash_param)
	{
		// Two-button confirmation: the left button routes back to
		// action_change_account_btn_callback on this plugin, and the right button only closes the
		// popup.
		Hashtable param = new Hashtable()
			{
				{"page_state",			ACCOUNT_POP_TYPE.CHOSE_PAGE_TYPE},
				{"center_desc",			DocmData.GetLabel(62037)},
				{"title_desc", 			DocmData.GetLabel(62036)},

				{"left_btn_desc",		DocmData.GetLabel(62038)},
				{"right_btn_desc",		DocmData.GetLabel(62039)},

				{"left_btn_callback",	MsgHelper.Action(m_cur_plugin,														ACTION.ACTION_CHANGE_ACCOUNT_BTN_CALLBACK)},
				{"right_btn_callback",	MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP,									ACTION.ACTION_CLOSE)},
				{"status", 				m_btn_tab_status},//传值 按钮状态
			};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_change_account_btn_callback(Hashtable hash_param)
	{
		// The stored account is replaced before the system reload, so the reload starts with the
		// new account.
		AccountUtil.ReplaceAccount();
		MsgManager.Broadcast(MsgHelper.Action(SYSTEM_PLUGIN.SYSTEM, ACTION.RELOAD), null);
		yield break;
	}

	public IEnumerator action_multidevice_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable()
		{
			{"page_state",		ACCOUNT_POP_TYPE.MULTIDEVUCE_PAGE_TYPE},
		};
		// Opens the account popup on its multidevice page with no other data.
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
		RenderView(hash_param);
		yield break;
	}
}
