/*
 * Runs the account input window, which holds the register, binding, login and forgot-password
 * forms chosen by page_state. Form values arrive in the hash table under keys such as mail_input
 * and password_input. Each submit checks them locally before any request and shows one error tip
 * for the first check that fails. Confirmations and results appear in the account popup window,
 * whose button callbacks are action names routed back to this controller with their own parameter
 * tables. m_page_state tracks the form on screen, and m_return_page_state keeps the form to go
 * back to when the forgot-password form is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

#region ClassDescription
//class name	: AccountInputCtl
//description	: 账号系统输入页
#endregion

public class AccountInputCtl : WindowBaseCtl
{
	/// <summary>
	/// The form currently shown; set from page_state on open and switched by the forgot-password
	/// actions.
	/// </summary>
	int m_page_state = 0;
	/// <summary>
	/// The form to restore when the forgot-password form is left; written only by
	/// action_forget_btn.
	/// </summary>
	int m_return_page_state = 0;
	string m_mail_pattern = @"^([a-zA-Z0-9][\w\.\-]*)@(((([\w]+[\-]*[\w]+)|([\w]))\.)+)([a-zA-Z]+)$";

	/// <summary>
	/// Passed as "status" into the new-game confirmation popup.
	/// </summary>
	int m_btn_tab_status = 1;
	////////////////////////////////////////////
    public AccountInputCtl()
    {

    }
	///////////////////////////////////////////localize
	///////////////////////////////////////////init
	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));

		// 打开界面时 改变mask的深度
		Hashtable map = new Hashtable(){{"window_depth", Const.LAYER_BASIC + 96},};
		MsgManager.Broadcast(MsgHelper.Action(MASK_PLUGIN.MASK, ACTION.ACTION_SET_MASK_WINDOW_DEPTH), map);

		// Without a page_state the window renders nothing here and m_page_state keeps whatever
		// value it had before.
		if (hash_param.ContainsKey("page_state") == true)//已经赋值
		{
			m_page_state = (int)hash_param["page_state"];
			AddParam(hash_param, "page_state", m_page_state); ;
			RenderView(hash_param);
		}
	}
	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));

		// 界面关闭时 将mask的深度回复到默认值
		Hashtable map = new Hashtable() { { "window_depth", Const.LAYER_BASIC + 89 }, };
		MsgManager.Broadcast(MsgHelper.Action(MASK_PLUGIN.MASK, ACTION.ACTION_SET_MASK_WINDOW_DEPTH), map);

		RenderView(hash_param);
	}

	private IEnumerator action_black_bg(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_regist_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_cancel_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_regist_btn(Hashtable hash_param)
	{
		// These keys must hold non-null strings, since ValidateMail passes the value straight to
		// Regex.IsMatch, which throws on null.
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];
		string password_enter_input = (string)hash_param["password_enter_input"];

		// && short-circuits, so only the first failing check shows its tip; e.g. a bad mail never
		// reaches the password checks.
		if (ValidateMail(mail_input) == true && ValidatePassword(password_input) == true && ValidatePasswordEqual(password_input, password_enter_input) == true)
		{
			MdNetParam mdnp = AccountModel.RequestRegist(mail_input, password_input);

			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp);

			if (err_code != 0)
			{
			}
			else
			{
				// The credentials are stored locally only after the server accepts the
				// registration, which also lets the tip text below read AccountUtil.AccountMail.
				AccountUtil.ModifyAccountField(mail_input, password_input);

				Hashtable param = new Hashtable()
				{
					{"page_state",			ACCOUNT_POP_TYPE.TIPS_PAGE_TYPE},
					{"center_desc",			DocmData.GetEscLabel(62048, AccountUtil.AccountMail)},
					{"title_desc", 			DocmData.GetLabel(62047)},

					{"center_btn_desc",		DocmData.GetLabel(62049)},
					{"center_btn_callback",	MsgHelper.Action(m_cur_plugin,				ACTION.ACTION_REGIST_ENTER_CALLBACK)},
				};
				// The confirmation popup opens before this window closes; its button routes to
				// action_regist_enter_callback, which closes every window.
				MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);

				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
			}

		}
		// Renders on every path, including a failed check, so the form stays up with the error tip
		// over it.
		RenderView(hash_param);
	}

	public IEnumerator action_regist_enter_callback(Hashtable hash_param)
	{
		MdUtil.CloseAllWindow(string.Empty);
		RenderView(hash_param);
		yield break;
	}
	#region 账户信息验证
	/// <summary>
	/// 验证邮箱格式是否正确
	/// </summary>
	private bool ValidateMail(string mail)
	{
		// Each validator opens its own error tip before it returns false, so callers only branch
		// on the result.
		bool ret = Regex.IsMatch(mail, m_mail_pattern);

		if (ret == false)
		{
			Hashtable param = new Hashtable()
			{
				{"status",				Const.ERROR_TIPS},
				{"content",				LoginModel.GetAccountErrLabel(40015)},
			};
			MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), param);
		}

		return ret;
	}

	/// <summary>
	/// 验证2次密码是否一样
	/// </summary>
	private bool ValidatePasswordEqual(string password, string enter_password)
	{
		// Any non-zero comparison result counts as a mismatch; e.g. "abc123" against "abc124" is
		// rejected with the mismatch tip.
		int Flag = password.CompareTo(enter_password);

		if (Flag != 0)
		{
			Hashtable param = new Hashtable()
			{
				{"status",				Const.ERROR_TIPS},
				{"content",				LoginModel.GetAccountErrLabel(40014)},
			};
			MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), param);
			return false;
		}

		return true;
	}

	/// <summary>
	/// 验证密码格式是否正确
	/// </summary>
	private bool ValidatePassword(string password)
	{
		// Accepts 6 to 15 ASCII letters, digits or underscores; e.g. "abc12" (five characters) and
		// "abc-123" fail, while "abc_123" passes.
		bool ret = Regex.IsMatch(password, @"^[0-9a-zA-Z_]{6,15}$");

		if (ret == true)
		{
			return true;
		}
		else
		{
			Hashtable param = new Hashtable()
			{
				{"status",				Const.ERROR_TIPS},
				{"content",				LoginModel.GetAccountErrLabel(40018)},
			};
			MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), param);

			return false;
		}
	}
	#endregion
	///////////////////////////////////////////////
	public IEnumerator action_forget_close_btn(Hashtable hash_param)
	{
		// Leaves the forgot-password form by restoring the form recorded when it was entered.
		m_page_state = m_return_page_state;
		AddParam(hash_param, "page_state", m_return_page_state); ;
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_forget_enter_btn(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];

		// The forgot-password flow checks only the mail, because it sends no password.
		if (ValidateMail(mail_input) == true)
		{
			MdNetParam mdnp = AccountModel.RequestForgetPassword(mail_input);

			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp);

			if (err_code != 0)
			{
				// An error tip for a failed request appears here only while DataManager.LoginOver
				// is false.
				if(DataManager.LoginOver == false)
				{
					Hashtable err_param = new Hashtable()
					{
						{"status",				Const.ERROR_TIPS},
						{"content",				LoginModel.GetAccountErrLabel(err_code)},
					};
					MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), err_param);
				}
			}
			else
			{
				// The success tip sets its own window_depth, and its button routes to
				// action_forget_enter_callback.
				Hashtable param = new Hashtable()
				{
					{"page_state",			ACCOUNT_POP_TYPE.TIPS_PAGE_TYPE},
					{"window_depth",		Const.LAYER_BASIC + 94},
					{"center_desc",			LoginModel.GetLoginAccountLabel(62030)},
					{"center_btn_desc",		LoginModel.GetLoginAccountLabel(62031)},
					{"title_desc", 			LoginModel.GetLoginAccountLabel(62075)},
					{"center_btn_callback",	MsgHelper.Action(m_cur_plugin,					ACTION.ACTION_FORGET_ENTER_CALLBACK)},
				};
				MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
			}

		}
	}

	private IEnumerator action_forget_enter_callback(Hashtable hash_param)
	{
		// Closes the success tip, then returns to the form recorded by action_forget_btn, the same
		// way action_forget_close_btn does.
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_CLOSE), null);

		m_page_state = m_return_page_state;
		AddParam(hash_param, "page_state", m_return_page_state); ;
		RenderView(hash_param);
		yield break;
	}


	public IEnumerator action_login_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_forget_btn(Hashtable hash_param)
	{
		// Records the current form before switching, so both ways out of the forgot-password form
		// can restore it.
		m_return_page_state = m_page_state;
		m_page_state = (int)ACCOUNT_INPUT_TYPE.LOGIN_FORGET_PAGE_TYPE;
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_login_btn(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];

		if (ValidateMail(mail_input) == true && ValidatePassword(password_input) == true)
		{
			// No login is sent yet: a warning popup asks first. The checked credentials travel in
			// left_btn_callback_param under the same keys that action_login_btn_callback reads.
			Hashtable param = new Hashtable()
			{
				{"page_state",			ACCOUNT_POP_TYPE.WARNING_PAGE_TYPE},

				{"left_btn_callback",	MsgHelper.Action(m_cur_plugin,					ACTION.ACTION_LOGIN_BTN_CALLBACK)},
				{"left_btn_callback_param",	new Hashtable()
					{
						{"mail_input",				mail_input},
						{"password_input",			password_input},
					}
				},

				{"right_btn_callback",	MsgHelper.Action(m_cur_plugin,					ACTION.ACTION_LOGIN_CANCEL_CALLBACK)},
			};
			MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
		}
		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Runs no checks of its own and relies on action_login_btn having checked the input before it
	/// built the popup. On failure only the popup closes; on success the credentials are stored and
	/// the whole system reloads.
	/// </summary>
	public IEnumerator action_login_btn_callback(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];

			MdNetParam mdnp = AccountModel.RequestLogin(mail_input, password_input);

			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp, true);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_CLOSE), null);
		}
		else
		{
			AccountUtil.ModifyAccountField(mail_input, password_input);

			MsgManager.Broadcast(MsgHelper.Action(SYSTEM_PLUGIN.SYSTEM, ACTION.RELOAD), null);
		}
	}

	public IEnumerator action_login_cancel_callback(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Logs in directly without the warning popup; on success it stores the credentials and closes
	/// only this window, with no reload.
	/// </summary>
	public IEnumerator action_change_login_btn(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];

		if (ValidateMail(mail_input) == true && ValidatePassword(password_input) == true)
		{
			MdNetParam mdnp = AccountModel.RequestLogin(mail_input, password_input);

			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp);

			if (err_code != 0)
			{
				if (DataManager.LoginOver == false)
				{
					Hashtable err_param = new Hashtable()
				{
					{"status",				Const.ERROR_TIPS},
					{"content",				LoginModel.GetAccountErrLabel(err_code)},
				};
					MsgManager.Broadcast(MsgHelper.Action(ERROR_PLUGIN.ERROR, ACTION.ACTION_OPEN), err_param);
				}
			}
			else
			{
				AccountUtil.ModifyAccountField(mail_input, password_input);

				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
			}

		}
		RenderView(hash_param);

	}

	public IEnumerator action_new_game_btn(Hashtable hash_param)
	{
		// Confirmation whose left button routes to action_new_game_btn_callback and whose right
		// button only closes the popup.
		Hashtable param = new Hashtable()
			{
				{"page_state",			ACCOUNT_POP_TYPE.CHOSE_PAGE_TYPE},
				{"window_depth",		Const.LAYER_BASIC + 94},
				{"center_desc",			LoginModel.GetLoginAccountLabel(62033)},
				{"title_desc", 			LoginModel.GetLoginAccountLabel(62032)},

				{"left_btn_desc",		LoginModel.GetLoginAccountLabel(62034)},
				{"right_btn_desc",		LoginModel.GetLoginAccountLabel(62035)},

				{"left_btn_callback",	MsgHelper.Action(m_cur_plugin,					ACTION.ACTION_NEW_GAME_BTN_CALLBACK)},
				{"right_btn_callback",	MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP,	ACTION.ACTION_CLOSE)},
				{"status", 				m_btn_tab_status},//传值 按钮状态
			};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);


		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_new_game_btn_callback(Hashtable hash_param)
	{
		// Clears the stored account, closes every window, then sets AccountModel.AccountNewGame.
		AccountUtil.ClearAccount();

		MdUtil.CloseAllWindow(string.Empty);
		AccountModel.AccountNewGame = true;
		yield break;
	}

	public IEnumerator action_help_btn(Hashtable hash_param)
	{
		// Tips popup whose button routes to action_help_callback, which opens a support mail.
		Hashtable param = new Hashtable()
			{
				{"page_state",			ACCOUNT_POP_TYPE.TIPS_PAGE_TYPE},
				{"window_depth",		Const.LAYER_BASIC + 94},
				{"center_desc",			LoginModel.GetLoginAccountLabel(62002)},
				{"title_desc", 			LoginModel.GetLoginAccountLabel(62001)},

				{"center_btn_desc",		LoginModel.GetLoginAccountLabel(62003)},
				{"center_btn_callback",	MsgHelper.Action(m_cur_plugin,					ACTION.ACTION_HELP_CALLBACK)},
			};
		MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);

		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_help_callback(Hashtable hash_param)
	{
		string mail_addr = MailModel.GetAccountSupportMailAddress();
		string val = string.Empty;
		val = "mailto:" + mail_addr + "?&subject=" + LoginModel.GetLoginAccountLabel(63007) + "&body=";
		val += LoginModel.GetLoginAccountLabel(62074);
		UnityEngine.Debug.Log("val = " + val);
		UnityEngine.Application.OpenURL(Uri.EscapeUriString(val));
		yield break;
	}

	public IEnumerator action_binding_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ACTION.ACTION_CLOSE), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_binding_btn(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];

		if (ValidateMail(mail_input) == true && ValidatePassword(password_input) == true)
		{
			// Here the buttons are the reverse of the login popup: the left one only closes, and
			// the right one confirms, with the credentials carried in right_btn_callback_param.
			Hashtable param = new Hashtable()
			{
				{"page_state",			ACCOUNT_POP_TYPE.CHOSE_PAGE_TYPE},
				{"center_desc",			DocmData.GetLabel(62040)},

				{"left_btn_desc",		DocmData.GetLabel(62041)},
				{"right_btn_desc",		DocmData.GetLabel(62042)},

				{"left_btn_callback",	MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP,									ACTION.ACTION_CLOSE)},
				{"right_btn_callback_param",	new Hashtable()
					{
						{"mail_input",				mail_input},
						{"password_input",			password_input},
					}
				},
				{"right_btn_callback",	MsgHelper.Action(m_cur_plugin,														ACTION.ACTION_BINDING_BTN_CALLBACK)},
			};
			MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_OPEN), param);
		}
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_binding_btn_callback(Hashtable hash_param)
	{
		string mail_input = (string)hash_param["mail_input"];
		string password_input = (string)hash_param["password_input"];

		// Binds with the checked credentials; on success it stores them and closes every window,
		// and on failure it closes only the popup.
		MdNetParam mdnp = AccountModel.RequestBindingProduct(mail_input, password_input);

		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);

		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(ACCOUNT_POP_PLUGIN.ACCOUNT_POP, ACTION.ACTION_CLOSE), null);
		}
		else
		{
			AccountUtil.ModifyAccountField(mail_input, password_input);

			MdUtil.CloseAllWindow(string.Empty);
		}
	}
}
