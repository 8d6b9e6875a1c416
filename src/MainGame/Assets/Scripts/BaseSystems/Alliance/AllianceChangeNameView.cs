/*
 * Shows the rename window. view_open asks the controller for the name or nickname page, and that
 * page is filled with the price and current value, with the confirm button disabled at first. The
 * input-change callbacks set in view_init then switch the button between can_change_status and
 * can_not_change_status as the player types, comparing the text with the stored m_notice.
 */
using System;
using System.Collections;

public class AllianceChangeNameView : WindowBaseView
{
	private UIPlayTween play_tween;

	/// <summary>
	/// Current name or nickname of the page last shown; the input callbacks compare against it.
	/// </summary>
	private string m_notice = string.Empty;

	public override void view_init(Hashtable map)
	{
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].inputChange = new EventDelegate.Callback(this.HandleNickName);
		this.m_ui_container["change_name_page"]["change_name_input"].inputChange = new EventDelegate.Callback(this.HandleName);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		this.play_tween.Play(true);
		int status = (int)map["status"];
		// Status 0 opens the name page and 1 the nickname page; any other value leaves both
		// untouched.
		switch (status)
		{
		case 0:
			MsgManager.Broadcast("AllianceChangeName:action_change_name_page", new Hashtable());
			break;
		case 1:
			MsgManager.Broadcast("AllianceChangeName:action_change_nick_name_page", new Hashtable());
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	private IEnumerator view_change_name_page(Hashtable map)
	{
		int price = (int)map["price"];
		this.m_notice = (string)map["notice"];
		this.m_ui_container["change_name_page"].SetTab();
		// The input is focused, prefilled with the current value and the button set to
		// can_not_change_status, so nothing can be sent until the text differs.
		this.m_ui_container["change_name_page"]["change_name_input"].input.OnClick();
		this.m_ui_container["change_name_page"]["can_not_change_status"].SetTab();
		this.m_ui_container["change_name_page"]["change_name_input"].input.value = this.m_notice;
		this.m_ui_container["change_name_page"]["change_name_label"].text = this.m_notice;
		this.m_ui_container["change_name_page"]["gem_lb"].text = price.ToString();
		this.m_ui_container["change_name_page"]["frame_front_bg_root"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 32);
		DataUtil.SetBtnInnerInfo(this.m_ui_container["change_name_page"]["change_name_gem"].transform);
		yield break;
	}

	private IEnumerator view_change_nick_name_page(Hashtable map)
	{
		int price = (int)map["price"];
		this.m_notice = (string)map["notice"];
		this.m_ui_container["change_nick_name_page"].SetTab();
		this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].input.OnClick();
		this.m_ui_container["change_nick_name_page"]["can_not_change_status"].SetTab();
		this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].input.value = this.m_notice;
		this.m_ui_container["change_nick_name_page"]["change_nick_name_label"].text = this.m_notice;
		this.m_ui_container["change_nick_name_page"]["gem_lb"].text = price.ToString();
		this.m_ui_container["change_name_page"]["frame_front_bg_root"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 32);
		DataUtil.SetBtnInnerInfo(this.m_ui_container["change_nick_name_page"]["change_nick_name_gem"].transform);
		yield break;
	}

	private void HandleName()
	{
		string str = this.m_ui_container["change_name_page"]["change_name_input"].input.value;
		// An empty input, or one equal to the current name, keeps the button disabled.
		if (str == this.m_notice || string.IsNullOrEmpty(str))
		{
			this.m_ui_container["change_name_page"]["can_not_change_status"].SetTab();
		}
		else
		{
			this.m_ui_container["change_name_page"]["can_change_status"].SetTab();
		}
	}

	private void HandleNickName()
	{
		// Nicknames are forced to upper case, so typing "abc" against a current nickname of "ABC"
		// counts as unchanged and the button stays disabled.
		string str = this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].input.value.ToUpper();
		if (string.IsNullOrEmpty(str))
		{
			this.m_ui_container["change_nick_name_page"]["can_not_change_status"].SetTab();
		}
		else if (str == this.m_notice)
		{
			this.m_ui_container["change_nick_name_page"]["can_not_change_status"].SetTab();
			// The upper-cased text is written back so the field shows the same value that is
			// compared.
			this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].input.value = str;
		}
		else
		{
			this.m_ui_container["change_nick_name_page"]["can_change_status"].SetTab();
			this.m_ui_container["change_nick_name_page"]["change_nick_name_input"].input.value = str;
		}
	}
}
