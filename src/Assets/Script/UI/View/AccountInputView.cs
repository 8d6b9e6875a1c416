/*
 * Runs the account input pop-up, one window holding register, forgotten-password, login,
 * change-account and binding pages that are switched as tabs of m_account_input_tab_group.
 * view_init resolves the widgets, registers each page and each submit button's two states, and
 * wires every mail and password input to handlers for its own page. view_open shows the window,
 * plays its tween and routes hash_param's page_state to one Set…Page method. That method records
 * the page in m_cur_page_trans, fills labels, clears inputs and starts a once-a-second check that
 * cancels itself when the page is hidden. The input handlers read the current page's text into the
 * m_… fields and flip that page's submit button between its enabled and disabled tabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 账号输入窗
/// </summary>
public class AccountInputView : WindowBaseView {
    /// <summary>
    /// Names passed to m_ui_container.Prepare in view_init before any widget is looked up by name.
    /// </summary>
    static string[] needAddWidgetObj = new string[] 
    {"regist_page","forget_page","login_page","change_page","create_btn_tab_group","forget_enter_tab_group",
        "login_tab_group",
        "mail_input","password_input","password_enter_input",
        "can_not_create_tab_status","can_create_tab_status","can_enter_tab_status","can_not_enter_tab_status","can_login_tab_status","can_not_login_tab_status",
        "change_login_tab_group","can_change_tab_status","can_not_change_tab_status"};

    /// <summary>
    /// Tween on the window root, played forward on open and backward on close.
    /// </summary>
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Page switcher; its tabs are added in the order regist, forget, login, change, binding, and
    /// SetTab picks one by name.
    /// </summary>
    private TabGroup m_account_input_tab_group = new TabGroup();
    /// <summary>
    /// Each page's submit button has its own two-state group: a disabled tab and an enabled tab,
    /// chosen from whether the required inputs are filled.
    /// </summary>
    private TabGroup m_create_btn_tab_group = new TabGroup();
    private TabGroup m_forget_enter_tab_group = new TabGroup();
    private TabGroup m_login_tab_group = new TabGroup();
    private TabGroup m_change_login_tab_group = new TabGroup();
    private TabGroup m_binding_tab_group = new TabGroup();
    /// <summary>
    /// Latest text read from the current page's inputs. It is cleared whenever a page is set up or
    /// the forget button is pressed.
    /// </summary>
    private string m_mail_input;
    private string m_password_input;
    private string m_password_enter_input;

    /// <summary>
    /// Root of the page now shown. The input handlers read their text fields relative to it, so a
    /// Set…Page call must have run before any input fires.
    /// </summary>
    private Transform m_cur_page_trans;
    /// <summary>
    /// 界面初始化
    /// </summary>
    /// <param name="hash_param"></param>
    public override void view_init(System.Collections.Hashtable hash_param)
    {
        // The base init runs before m_ui_container and m_trans are used below.
        base.view_init(hash_param);
        // Prepare must come before the name lookups that follow.
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Makes the tween animate this window's own root object.
        m_play_tween.tweenTarget = this.m_trans.gameObject;
        m_account_input_tab_group.AddTab(m_ui_container["regist_page"].transform);
        m_account_input_tab_group.AddTab(m_ui_container["forget_page"].transform);
        m_account_input_tab_group.AddTab(m_ui_container["login_page"].transform);
        m_account_input_tab_group.AddTab(m_ui_container["change_page"].transform);
        m_account_input_tab_group.AddTab(m_ui_container["binding_page"].transform);
        // The first tab added to each button group is the state SetTab names in the matching
        // SetCan…/SetCanNot… helper.
        m_create_btn_tab_group.AddTab(m_ui_container["create_btn_tab_group"]["can_not_create_tab_status"].transform);
        m_create_btn_tab_group.AddTab(m_ui_container["create_btn_tab_group"]["can_create_tab_status"].transform);
        m_forget_enter_tab_group.AddTab(m_ui_container["forget_enter_tab_group"]["can_enter_tab_status"].transform);
        m_forget_enter_tab_group.AddTab(m_ui_container["forget_enter_tab_group"]["can_not_enter_tab_status"].transform);
        m_login_tab_group.AddTab(m_ui_container["login_tab_group"]["can_login_tab_status"].transform);
        m_login_tab_group.AddTab(m_ui_container["login_tab_group"]["can_not_login_tab_status"].transform);
        m_change_login_tab_group.AddTab(m_ui_container["change_login_tab_group"]["can_change_tab_status"].transform);
        m_change_login_tab_group.AddTab(m_ui_container["change_login_tab_group"]["can_not_change_tab_status"].transform);
        m_binding_tab_group.AddTab(m_ui_container["binding_tab_group"]["can_binding_tab_status"].transform);
        m_binding_tab_group.AddTab(m_ui_container["binding_tab_group"]["can_not_binding_tab_status"].transform);

        // Default depth. SetAccountInputPage keeps this value only for the change-account page and
        // sets 0 for every other page_state.
        window_depth = Const.LAYER_BASIC + 93;

        // Each input gets three hooks. inputCallBack and inputChange re-check its page's submit
        // button, and touchCallBack clears the touched field and shifts the window.
        m_ui_container["binding_mail_input_root"]["mail_input"].inputCallBack = BindingPageInputCallBack;
        m_ui_container["binding_mail_input_root"]["mail_input"].inputChange = BindingPageInputChange;
        m_ui_container["binding_mail_input_root"]["mail_input"].touchCallBack = BindingPageTouchCallBack;
        m_ui_container["binding_password_input_root"]["password_input"].inputCallBack = BindingPageInputCallBack;
        m_ui_container["binding_password_input_root"]["password_input"].inputChange = BindingPageInputChange;
        m_ui_container["binding_password_input_root"]["password_input"].touchCallBack = BindingPasswordTouchCallBack;
        m_ui_container["change_mail_input_root"]["mail_input"].inputCallBack = ChangePageInputCallBack;
        m_ui_container["change_mail_input_root"]["mail_input"].inputChange = ChangePageInputChange;
        m_ui_container["change_mail_input_root"]["mail_input"].touchCallBack = ChangePageTouchCallBack;
        m_ui_container["change_password_input_root"]["password_input"].inputCallBack = ChangePageInputCallBack;
        m_ui_container["change_password_input_root"]["password_input"].inputChange = ChangePageInputChange;
        m_ui_container["change_password_input_root"]["password_input"].touchCallBack = ChangePasswordTouchCallBack;
        m_ui_container["login_mail_input_root"]["mail_input"].inputCallBack = LoginPageInputCallBack;
        m_ui_container["login_mail_input_root"]["mail_input"].inputChange = LoginPageInputChange;
        m_ui_container["login_mail_input_root"]["mail_input"].touchCallBack = LoginPageTouchCallBack;
        m_ui_container["login_password_input_root"]["password_input"].inputCallBack = LoginPageInputCallBack;
        m_ui_container["login_password_input_root"]["password_input"].inputChange = LoginPageInputChange;
        m_ui_container["login_password_input_root"]["password_input"].touchCallBack = LoginPasswordTouchCallBack;
        // The forgotten-password mail input gets only inputCallBack, so its enter button is
        // updated only through that hook.
        m_ui_container["forget_mail_input_root"]["mail_input"].inputCallBack = ForgetPageInputCallBack;
        m_ui_container["regist_mail_input_root"]["mail_input"].inputCallBack = RegistPageInputCallBack;
        m_ui_container["regist_mail_input_root"]["mail_input"].inputChange = RegistPageInputChange;
        m_ui_container["regist_mail_input_root"]["mail_input"].touchCallBack = RegistPageTouchCallBack;
        m_ui_container["regist_password_input_root"]["password_input"].inputCallBack = RegistPageInputCallBack;
        m_ui_container["regist_password_input_root"]["password_input"].inputChange = RegistPageInputChange;        
        m_ui_container["regist_password_input_root"]["password_input"].touchCallBack = RegistPasswordTouchCallBack;
        // The confirm-password field shares the register page's handlers, so all three register
        // fields feed one check.
        m_ui_container["password_enter_input_root"]["password_enter_input"].inputCallBack = RegistPageInputCallBack;
        m_ui_container["password_enter_input_root"]["password_enter_input"].inputChange = RegistPageInputChange;        
        m_ui_container["password_enter_input_root"]["password_enter_input"].touchCallBack = RegistEnterPasswordTouchCallBack;
    }

	public override IEnumerator view_open(Hashtable hash_param) {
        // The window is made clickable and visible before the tween plays and the page is chosen.
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetAccountInputPage(hash_param);
        yield break;
	}

	/// <summary>
	/// Clears the stored input text, sets the depth, then dispatches on page_state, which must be a
	/// boxed int. A value outside the five handled options still clears the text and sets the depth
	/// to 0, but leaves the shown page unchanged.
	/// </summary>
	private void SetAccountInputPage(Hashtable hash_param) {
		m_mail_input = string.Empty;
		m_password_input = string.Empty;
		m_password_enter_input = string.Empty;
		int page_state = (int)hash_param["page_state"];
		if(page_state == (int)AccountCommonEnum.AccountOption.CHANGE_LOG_ACCOUNT){
			window_depth = Const.LAYER_BASIC + 93;
		}else{
			window_depth = 0;
		}
		switch (page_state) {
			case (int)AccountCommonEnum.AccountOption.CREATE_ACCOUNT:					
				SetRegistPage(hash_param);
				break;
			case (int)AccountCommonEnum.AccountOption.FORGET_PASSWORD:
				SetForgetPage(hash_param);
				break;
			case (int)AccountCommonEnum.AccountOption.LOG_ACCOUNT:
				SetLoginPage(hash_param);
				break;
			case (int)AccountCommonEnum.AccountOption.CHANGE_LOG_ACCOUNT:
				SetChangePage(hash_param);
				break;
			case (int)AccountCommonEnum.AccountOption.BINGDING_ACCOUNT:
				SetBindingPage(hash_param);
				break;
		}
	}
	public override IEnumerator view_close(Hashtable hash_param) {
        // Clicks are turned off for the whole window, but the collider returned by SetClickable is
        // switched back on. Without a tween, the root is hidden at once instead of animated out.
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
	}

	#region touchCallBack
	/// <summary>
	/// Each touch handler passes its own UIInput to ResizeHeightTouchCallBack; the confirm-password
	/// handler uses its differently named widget path.
	/// </summary>
	void RegistPasswordTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["regist_password_input_root"]["password_input"].input);
	}
	void RegistEnterPasswordTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["password_enter_input_root"]["password_enter_input"].input);
	}
	void LoginPasswordTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["login_password_input_root"]["password_input"].input);
	}

	void BindingPasswordTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["binding_password_input_root"]["password_input"].input);
	}

	void ChangePasswordTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["change_password_input_root"]["password_input"].input);
	}

	void BindingPageTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["binding_mail_input_root"]["mail_input"].input);
	}

	void RegistPageTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["regist_mail_input_root"]["mail_input"].input);
	}

	void LoginPageTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["login_mail_input_root"]["mail_input"].input);
	}

	void ChangePageTouchCallBack() {
		ResizeHeightTouchCallBack(m_ui_container["change_mail_input_root"]["mail_input"].input);
	}

	/// <summary>
	/// Clears the touched field and calls Util.ChangeWindowPos with 200; the submit and background
	/// handlers later call it with 0. It then places the native edit box over the input's label.
	/// Because value is cleared first, SetTextNative always receives an empty string here.
	/// </summary>
	void ResizeHeightTouchCallBack(UIInput cur_input) {
		cur_input.value = string.Empty;
		Util.ChangeWindowPos("AccountInput", 200, false);
		m_ui_container[cur_input.transform].nativeEdit.SetRectNative(cur_input.label.transform);
		m_ui_container[cur_input.transform].nativeEdit.SetTextNative(cur_input.value);
	}

	/// <summary>
	/// Repositions the native edit box over the label without touching the text or the window
	/// position.
	/// </summary>
	void RestoreHeightCallBack(UIInput cur_input) {
		m_ui_container[cur_input.transform].nativeEdit.SetRectNative(cur_input.label.transform);
	}

	#endregion

	#region Page

	/// <summary>
	/// CancelInvoke comes first, so opening the page again does not stack a second repeating
	/// UpdateRegistPage. The repeat starts after 1 s and runs every 1 s.
	/// </summary>
	private void SetRegistPage(Hashtable hash_param) {
		CancelInvoke("UpdateRegistPage");
		m_account_input_tab_group.SetTab("regist_page");
		m_cur_page_trans = m_ui_container["regist_page"].transform;
		m_ui_container["regist_page"]["pop_window_frame"]["window_title_desc"].text = LoginModel.GetLoginAccountLabel(62004);
		SetRegistInfoRoot(hash_param);
		InvokeRepeating("UpdateRegistPage", 1f, 1f);
	}

	/// <summary>
	/// It only stops its own repeat once the register page is no longer active; the other pages'
	/// Update… methods do the same for their own page.
	/// </summary>
	void UpdateRegistPage() {
		if(!m_ui_container["regist_page"].active){
			CancelInvoke("UpdateRegistPage");
			return;
		}
	}

	public void view_regist_close_btn(Hashtable hash_param) {
	}


	/// <summary>
	/// Clears all three fields, forces the disabled create state, then calls OnClick on the mail
	/// input so it becomes the active field.
	/// </summary>
	private void SetRegistInfoRoot(Hashtable hash_param) {
		m_ui_container["regist_mail_input_root"]["mail_input"].input.value = string.Empty;
		m_ui_container["regist_password_input_root"]["password_input"].input.value = string.Empty;
		m_ui_container["password_enter_input_root"]["password_enter_input"].input.value = string.Empty;
		SetCanNotCreateTabStatus();
		m_ui_container["regist_mail_input_root"]["mail_input"].input.OnClick();
	}

	void RegistPageInputCallBack() {
		RegistPageInputChange();
	}

	/// <summary>
	/// Text is read from each input's desc child under m_cur_page_trans, not from UIInput.value.
	/// Example: mail and password filled with the confirm field empty gives the disabled state; all
	/// three non-empty gives the enabled state. Only emptiness is tested.
	/// </summary>
	void RegistPageInputChange() {
		m_mail_input = m_ui_container[m_cur_page_trans]["mail_input"]["desc"].text;
		m_password_input = m_ui_container[m_cur_page_trans]["password_input"]["desc"].text;
		m_password_enter_input = m_ui_container[m_cur_page_trans]["password_enter_input"]["desc"].text;
		if(!string.IsNullOrEmpty(m_mail_input) && !string.IsNullOrEmpty(m_password_input) && !string.IsNullOrEmpty(m_password_enter_input)){
			SetCanCreateTabStatus();
		}else{
			SetCanNotCreateTabStatus();
		}
	}

	public void view_cancel_btn(Hashtable hash_param) {
	}

	void SetCanNotCreateTabStatus() {
		m_create_btn_tab_group.SetTab("can_not_create_tab_status");
	}

	void SetCanCreateTabStatus() {
		m_create_btn_tab_group.SetTab("can_create_tab_status");
	}

	public void view_create_btn(Hashtable hash_param) {
	}

	/// <summary>
	/// Calls ChangeWindowPos with 0, the reverse of the 200 passed when a field is touched.
	/// </summary>
	void view_regist_btn(Hashtable hash_param) {
		Util.ChangeWindowPos("AccountInput", 0, false);
	}
	#endregion

	#region Forget Page
	private void SetForgetPage(Hashtable hash_param) {
		CancelInvoke("UpdateForgetPage");
		m_account_input_tab_group.SetTab("forget_page");
		m_cur_page_trans = m_ui_container["forget_page"].transform;
		// The title is replaced only when the label lookup returns text; otherwise the page keeps
		// the title it already shows.
		string windowTitle = LoginModel.GetLoginAccountLabel(62050);
		if (!string.IsNullOrEmpty(windowTitle))
		{
			m_ui_container["forget_page"]["pop_window_frame"]["window_title_desc"].text = windowTitle;
		} 
		m_ui_container["forget_page"]["forget_lb"].text = LoginModel.GetLoginAccountLabel(62051);
		SetForgetInfoRoot(hash_param);
		InvokeRepeating("UpdateForgetPage", 1f, 1f);
	}

	void UpdateForgetPage() {
		if(!m_ui_container["forget_page"].active){
			CancelInvoke("UpdateForgetPage");
			return;
		}
	}

	/// <summary>
	/// Runs the full page setup again from the click's hash_param, so that table needs a page_state
	/// entry, and its value decides which page appears.
	/// </summary>
	public void view_forget_close_btn(Hashtable hash_param) {
        SetAccountInputPage(hash_param);
	}

	private void SetForgetInfoRoot(Hashtable hash_param) {
		m_ui_container["forget_mail_input_root"]["mail_input"].input.value = string.Empty;
        SetCanNotEnterTabStatus();
        m_ui_container["forget_mail_input_root"]["mail_input"].input.OnClick();
	}

	/// <summary>
	/// Only the mail field matters here; any non-empty text enables the enter button.
	/// </summary>
	void ForgetPageInputCallBack() {
		m_mail_input = m_ui_container[m_cur_page_trans]["mail_input"]["desc"].text;
		if(!string.IsNullOrEmpty(m_mail_input)){
			SetCanEnterTabStatus();
		}else{
			SetCanNotEnterTabStatus();
		}
	}

	void SetCanEnterTabStatus() {
		m_forget_enter_tab_group.SetTab("can_enter_tab_status");
	}

	public void view_forget_enter_callback(Hashtable hash_param) {
		SetAccountInputPage(hash_param);
	}

	void SetCanNotEnterTabStatus() {
		m_forget_enter_tab_group.SetTab("can_not_enter_tab_status");
	}

	#endregion

	#region Login Page
	private void SetLoginPage(Hashtable hash_param) {
		CancelInvoke("UpdateLoginPage");
		m_account_input_tab_group.SetTab("login_page");
		m_cur_page_trans = m_ui_container["login_page"].transform;
		m_ui_container["login_page"]["pop_window_frame"]["window_title_desc"].text = LoginModel.GetLoginAccountLabel(62014);
		SetLoginInfoRoot(hash_param);
		InvokeRepeating("UpdateLoginPage", 1f, 1f);
	}

	void UpdateLoginPage() {
		if(!m_ui_container["login_page"].active){
			CancelInvoke("UpdateLoginPage");
			return;
		}
	}

	public void view_login_close_btn(Hashtable hash_param) {
	}

	private void SetLoginInfoRoot(Hashtable hash_param) {
		m_ui_container["login_mail_input_root"]["mail_input"].input.value = string.Empty;
		m_ui_container["login_password_input_root"]["password_input"].input.value = string.Empty;
		SetCanNotLoginTabStatus();
        m_ui_container["login_mail_input_root"]["mail_input"].input.OnClick();
	}

	void LoginPageInputCallBack() {
		LoginPageInputChange();
	}

	void LoginPageInputChange() {
		m_mail_input = m_ui_container[m_cur_page_trans]["mail_input"]["desc"].text;
		m_password_input = m_ui_container[m_cur_page_trans]["password_input"]["desc"].text;
		if(!string.IsNullOrEmpty(m_mail_input) && !string.IsNullOrEmpty(m_password_input)){
			SetCanLoginTabStatus();
		}else{
			SetCanNotLoginTabStatus();
		}
	}

	/// <summary>
	/// Clears the stored text and goes straight to the forgotten-password page without reading
	/// page_state or changing the depth.
	/// </summary>
	public void view_forget_btn(Hashtable hash_param) {
		m_mail_input = string.Empty;
		m_password_input = string.Empty;
		m_password_enter_input = string.Empty;
		SetForgetPage(hash_param);
	}

	void SetCanLoginTabStatus() {
		m_login_tab_group.SetTab("can_login_tab_status");
	}

	/// <summary>
	/// Calls ChangeWindowPos with 0, undoing the shift applied when a login field was touched.
	/// </summary>
	public void view_login_btn(Hashtable hash_param) {
		Util.ChangeWindowPos("AccountInput", 0, false);
	}

	void SetCanNotLoginTabStatus() {
		m_login_tab_group.SetTab("can_not_login_tab_status");
	}
	#endregion


	#region Change Page
	/// <summary>
	/// All labels, the background icon and the game texture are filled again every time this page
	/// opens, before the inputs are cleared.
	/// </summary>
	private void SetChangePage(Hashtable hash_param) {
		CancelInvoke("UpdateChangePage");
		m_account_input_tab_group.SetTab("change_page");
		m_cur_page_trans = m_ui_container["change_page"].transform;
		m_ui_container["change_page"]["pop_window_frame"]["bg"].icon = DataUtil.GetIconName(1001, 32);
		m_ui_container["change_page"]["forget_btn"]["lb"].text = LoginModel.GetLoginAccountLabel(62016);
		m_ui_container["change_page"]["change_mail_input_root"]["lb"].text = LoginModel.GetLoginAccountLabel(62006);
		m_ui_container["change_page"]["change_password_input_root"]["lb"].text = LoginModel.GetLoginAccountLabel(62008);
		m_ui_container["change_page"]["can_change_tab_status"]["lb"].text = LoginModel.GetLoginAccountLabel(62015);
		m_ui_container["change_page"]["can_not_change_tab_status"]["lb"].text = LoginModel.GetLoginAccountLabel(62015);
		m_ui_container["change_page"]["new_game_btn"]["lb"].text = LoginModel.GetLoginAccountLabel(62017);
		m_ui_container["change_page"]["help_btn"]["lb"].text = LoginModel.GetLoginAccountLabel(62018);
		m_ui_container["change_login_info_root"]["game_icon"].texture = IconCtrl.LoadTexture(DataUtil.GetIconName(ICON_TYPE.LOADING_TITLE, 0));
		SetChangeLoginInfoRoot(hash_param);
		InvokeRepeating("UpdateChangePage", 1f, 1f);
	}

	void UpdateChangePage() {
		if(!m_ui_container["change_page"].active){
			CancelInvoke("UpdateChangePage");
			return;
		}
	}

	/// <summary>
	/// Unlike the other pages, no input is focused here.
	/// </summary>
	private void SetChangeLoginInfoRoot(Hashtable hash_param) {
		m_ui_container["change_mail_input_root"]["mail_input"].input.value = string.Empty;
		m_ui_container["change_password_input_root"]["password_input"].input.value = string.Empty;
		SetCanNotChangeTabStatus();
	}

	void ChangePageInputCallBack() {
		ChangePageInputChange();
	}

	/// <summary>
	/// Same two-field check as the login page, applied to the change page's own button group.
	/// </summary>
	void ChangePageInputChange() {
		m_mail_input = m_ui_container[m_cur_page_trans]["mail_input"]["desc"].text;
		m_password_input = m_ui_container[m_cur_page_trans]["password_input"]["desc"].text;
		if(!string.IsNullOrEmpty(m_mail_input) && !string.IsNullOrEmpty(m_password_input)){
			SetCanChangeTabStatus();
		}else{
			SetCanNotChangeTabStatus();
		}
	}

	void SetCanChangeTabStatus() {
		m_change_login_tab_group.SetTab("can_change_tab_status");
	}

	/// <summary>
	/// Calls ChangeWindowPos with 0, undoing the shift applied when a change-page field was
	/// touched.
	/// </summary>
	public void view_change_login_btn(Hashtable hash_param) {
		Util.ChangeWindowPos("AccountInput", 0, false);
	}
	void SetCanNotChangeTabStatus() {
		m_change_login_tab_group.SetTab("can_not_change_tab_status");
	}

	public void view_new_game_btn(Hashtable hash_param) {
	}

	public void view_help_btn(Hashtable hash_param) {
	}
	#endregion

	#region Binding Page
	private void SetBindingPage(Hashtable hash_param) {
		CancelInvoke("UpdateBindingPage");
		m_account_input_tab_group.SetTab("binding_page");
		m_cur_page_trans = m_ui_container["binding_page"].transform;
		// The title uses the same label id as the login page.
		m_ui_container["binding_page"]["pop_window_frame"]["window_title_desc"].text = LoginModel.GetLoginAccountLabel(62014);
		SetBindingInfoRoot(hash_param);
		InvokeRepeating("UpdateBindingPage", 1f, 1f);
	}

	void UpdateBindingPage() {
		if(!m_ui_container["binding_page"].active){
			CancelInvoke("UpdateBindingPage");
			return;
		}
	}

	public void view_binding_close_btn(Hashtable hash_param) {
	}

	/// <summary>
	/// Clears both fields, forces the disabled binding state and focuses the mail input.
	/// </summary>
	private void SetBindingInfoRoot(Hashtable hash_param) {
		m_ui_container["binding_mail_input_root"]["mail_input"].input.value = string.Empty;
		m_ui_container["binding_password_input_root"]["password_input"].input.value = string.Empty;
		SetCanNotBindingTabStatus();
		m_ui_container["binding_mail_input_root"]["mail_input"].input.OnClick();
	}

	void BindingPageInputCallBack() {
		BindingPageInputChange();
	}

	/// <summary>
	/// Both mail and password text must be non-empty to enable the binding button; either one empty
	/// disables it.
	/// </summary>
	void BindingPageInputChange() {
		m_mail_input = m_ui_container[m_cur_page_trans]["mail_input"]["desc"].text;
		m_password_input = m_ui_container[m_cur_page_trans]["password_input"]["desc"].text;
		if(!string.IsNullOrEmpty(m_mail_input) && !string.IsNullOrEmpty(m_password_input)){
			SetCanBindingTabStatus();
		}else{
			SetCanNotBindingTabStatus();
		}
	}

	void SetCanBindingTabStatus() {
		m_binding_tab_group.SetTab("can_binding_tab_status");
	}

	/// <summary>
	/// Calls ChangeWindowPos with 0, undoing the shift applied when a binding field was touched.
	/// </summary>
	public void view_binding_btn(Hashtable hash_param) {
		Util.ChangeWindowPos("AccountInput", 0, false);
	}
	void SetCanNotBindingTabStatus() {
		m_binding_tab_group.SetTab("can_not_binding_tab_status");
	}
	#endregion
	private void touchCallBack() {
	}
	
	private void inputCallBack() {
	}

	/// <summary>
	/// A click on the background also calls ChangeWindowPos with 0.
	/// </summary>
	private void view_black_bg(Hashtable hash_param){
		Util.ChangeWindowPos("AccountInput", 0, false);
	}
}
