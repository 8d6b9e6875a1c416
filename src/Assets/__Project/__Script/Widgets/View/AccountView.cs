/*
 * Renders the account window from the table AccountCtl fills. view_open plays the open tween and
 * shows either the account page or the login page as a tab, based on page_state. view_init must
 * run first, since it registers both page roots with the UI container and the tab group and caches
 * the tween. Each page starts a once-per-second repeating check that cancels itself when its page
 * is no longer active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region ClassDescription
//class name	: AccountView
//description	: 账号系统页
#endregion

public class AccountView : WindowBaseView
{
	/// <summary>
	/// Played forward on open and backward on close; view_close hides the root directly when it is
	/// missing.
	/// </summary>
	UIPlayTween				m_play_tween;

	TabGroup				m_account_tab_group = new TabGroup();
	/////
	static string[] needAddWidgetObj = new string[]
	{
	    "account_page",
	    "login_page",
	};
	///////////////////////////////////////////
    public AccountView()
    {

    }
	///////////////////////////////////////////////view
	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		// Prepare gets both page root names so they can be looked up by name just below.
		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

		m_account_tab_group.AddTab(m_ui_container["account_page"].transform);
		m_account_tab_group.AddTab(m_ui_container["login_page"].transform);
	}

	/// <summary>
	/// 用于设置view
	/// </summary>
	/// <param name="hash_param"></param>
	/// <returns></returns>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;

		m_play_tween.Play(true);

		// page_state must be present as an int; a value that matches neither page type gets only
		// the tween and no page setup.
		int page_state = (int)hash_param["page_state"];
		switch (page_state)
		{
			case (int)ACCOUNT_TYPE.ACCOUNT_PAGE_TYPE:
				{
					SetAccountPage(hash_param);
				}
				break;
			case (int)ACCOUNT_TYPE.LOGIN_PAGE_TYPE:
				{
					SetLoginPage(hash_param);
				}
				break;
		}

		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// The collider returned by SetClickable is switched back on, so it stays enabled while the
		// window closes.
		BoxCollider box = UiUtil.SetClickable(transform, false);
		if (box != null) box.enabled = true;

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
	#region AccountPage
	private void SetAccountPage(Hashtable hash_param)
	{
		// < InvokeRepeating
		CancelInvoke("UpdateAccountPage");

		// The cancel just above stops any repeat left from an earlier open, so reopening does not
		// stack a second UpdateAccountPage.
		m_account_tab_group.SetTab("account_page");
		m_ui_container["account_page"]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(62054);

		// Clears the reload flag that AccountCtl's status handler checks, so showing this page
		// ends any pending reopen.
		AccountModel.AccountReload = false;

		// The stored mail is shown only when an account exists and its registration age is
		// strictly under the limit; e.g. age 3599 against a limit of 3600 shows it, and age 3600
		// does not.
		long time = TimerManager.GameTime() - AccountUtil.AccointRegistTime;
		if (AccountUtil.HaveAccount() == true
			&& time < AccountModel.AccountRegistOverdueTime)//如果注册账户 仍然有效
		{
			string txt = DocmData.GetLabel(63005) + "\n" + AccountUtil.AccountMail + "\n" + DocmData.GetLabel(63006);
			m_ui_container["account_root"]["account_desc"].text = txt;
		}
		else
		{
			m_ui_container["account_root"]["account_desc"].text = DocmData.GetLabel(62055);
		}

		SetAccountInfoRoot(hash_param);

		// First runs after one second, then every second, until UpdateAccountPage finds the page
		// inactive.
		InvokeRepeating("UpdateAccountPage", 1f, 1f);
	}

	private void UpdateAccountPage()
	{
		if (m_ui_container["account_page"].active == false)
		{
			CancelInvoke("UpdateAccountPage");
			return;
		}
	}

	public void view_account_back_btn(Hashtable hash_param)
	{
	}

	private void SetAccountInfoRoot(Hashtable hash_param)
	{
		SetAccountScrollView(hash_param);
	}
	private void SetAccountScrollView(Hashtable hash_param)
	{
		m_ui_container["account_root"]["game_icon"].texture = IconCtrl.LoadTexture(DataUtil.GetIconName(ICON_TYPE.LOADING_TITLE, 0));
	}

	//create
	public void view_create_btn(Hashtable hash_param)
	{

	}
	//bind
	public void view_bind_btn(Hashtable hash_param)
	{

	}
	//login
	public void view_login_btn(Hashtable hash_param)
	{

	}
	#endregion

	#region LoginPage
	private void SetLoginPage(Hashtable hash_param)
	{
		// < InvokeRepeating
		CancelInvoke("UpdateLoginPage");

		// As with the account page, the cancel above keeps repeated opens from stacking
		// UpdateLoginPage.
		m_account_tab_group.SetTab("login_page");
		m_ui_container["login_page"]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(62054);

		SetLoginInfoRoot(hash_param);

		InvokeRepeating("UpdateLoginPage", 1f, 1f);
	}

	private void UpdateLoginPage()
	{
		if (m_ui_container["login_page"].active == false)
		{
			CancelInvoke("UpdateLoginPage");
			return;
		}
	}

	public void view_login_back_btn(Hashtable hash_param)
	{
	}

	private void SetLoginInfoRoot(Hashtable hash_param)
	{
		SetLoginScrollView(hash_param);
	}
	private void SetLoginScrollView(Hashtable hash_param)
	{
		m_ui_container["login_root"]["game_icon"].texture = IconCtrl.LoadTexture(DataUtil.GetIconName(ICON_TYPE.LOADING_TITLE, 0));

		SetCurrentAccountInfoRoot(hash_param);
	}
	private void SetCurrentAccountInfoRoot(Hashtable hash_param)
	{
		// Reads the account_info, castle_level, svr_id and svr_name keys that AccountCtl adds when
		// it picks the login page itself. Name and level are joined with & into one label
		// argument; e.g. "Ann" and 5 give "Ann&5".
		AccountInfo account_info = (AccountInfo)hash_param["account_info"];
		int castle_level = (int)hash_param["castle_level"];
		m_ui_container["current_account_info_root"]["player_name_level_desc"].text
			= DocmData.GetEscLabel(62060, account_info.m_player_name + "&" + castle_level);
		m_ui_container["current_account_info_root"]["account_desc"].text = account_info.m_player_mail;

		int svr_id = (int)hash_param["svr_id"];
		string svr_name = (string)hash_param["svr_name"];
		m_ui_container["current_account_info_root"]["svr_name_desc"].text
			= DocmData.GetEscLabel(62068, svr_name);
	}

	public void view_change_password_btn(Hashtable hash_param)
	{ 
	
	}

	public void view_change_account_btn(Hashtable hash_param)
	{

	}

	public void view_multidevice_btn(Hashtable hash_param)
	{

	}
	#endregion
}
