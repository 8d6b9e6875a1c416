/*
 * Shows the create-alliance form. view_open clears the three inputs, hides the create button state
 * and focuses the name field. As the name or nickname changes, HandleName switches between the
 * can-create and cannot-create states depending on whether both are filled. Touch callbacks move
 * the window and place the native edit box over the tapped field.
 */
using System;
using System.Collections;

public class AllianceCreateView : WindowBaseView
{
	private UIPlayTween m_play_tween;

	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		// Prepare registers the form widgets before the callbacks below look them up.
		this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_ui_container.Prepare(new string[]
		{
			"create_alliance_name_insert",
			"create_alliance_desc_insert",
			"create_alliance_nickname_insert",
			"language_icon",
			"select_language_lb"
		});
		this.m_ui_container["create_alliance_nickname_insert"].inputCallBack = new EventDelegate.Callback(this.HandleNickName);
		this.m_ui_container["create_alliance_nickname_insert"].touchCallBack = new EventDelegate.Callback(this.NickNameTouchCallBack);
		this.m_ui_container["create_alliance_name_insert"].inputCallBack = new EventDelegate.Callback(this.HandleName);
		this.m_ui_container["create_alliance_name_insert"].touchCallBack = new EventDelegate.Callback(this.NameTouchCallBack);
		this.m_ui_container["create_alliance_desc_insert"].inputCallBack = new EventDelegate.Callback(this.ContentInputCallBack);
		this.m_ui_container["create_alliance_desc_insert"].touchCallBack = new EventDelegate.Callback(this.ContentTouchCallBack);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		this.m_play_tween.Play(true);
		// Both the displayed text and the input value are cleared so nothing from the last visit
		// remains.
		this.m_ui_container["create_alliance_name_insert"].text = string.Empty;
		this.m_ui_container["create_alliance_desc_insert"].text = string.Empty;
		this.m_ui_container["create_alliance_nickname_insert"].text = string.Empty;
		this.m_ui_container["create_alliance_name_insert"].input.value = string.Empty;
		this.m_ui_container["create_alliance_desc_insert"].input.value = string.Empty;
		this.m_ui_container["create_alliance_nickname_insert"].input.value = string.Empty;
		this.m_ui_container["language_icon"].icon = (string)map["language_icon"];
		this.m_ui_container["select_language_lb"].text = (string)map["language_desc"];
		// The create state stays hidden until an input change runs HandleName.
		this.m_ui_container["can_create_button_status"].active = false;
		// Selecting the name input and calling OnClick puts focus there when the window opens.
		UICamera.selectedObject = this.m_ui_container["create_alliance_name_insert"].gameObject;
		this.m_ui_container["create_alliance_name_insert"].input.OnClick();
		yield break;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		this.m_play_tween.Play(false);
		yield break;
	}

	private void view_change_language(Hashtable map)
	{
		int language_id = (int)map["language_id"];
		// The icon is the same for every language; only the label depends on language_id.
		this.m_ui_container["language_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 11);
		this.m_ui_container["select_language_lb"].text = AllianceModel.GetLanguageDesc(language_id);
	}

	private void NameTouchCallBack()
	{
		// The name and nickname fields use window offset 0; the description uses 290.
		Util.ChangeWindowPos("AllianceCreate", 0, false);
		this.m_ui_container["create_alliance_name_insert"].nativeEdit.SetRectNative(this.m_ui_container["create_alliance_name_insert"].input.label.transform);
	}

	private void NickNameTouchCallBack()
	{
		Util.ChangeWindowPos("AllianceCreate", 0, false);
		// The native edit box is placed over the input's label.
		this.m_ui_container["create_alliance_nickname_insert"].nativeEdit.SetRectNative(this.m_ui_container["create_alliance_nickname_insert"].input.label.transform);
	}

	private void HandleNickName()
	{
		// The text is upper-cased before the check, then HandleName updates the button so both
		// fields are considered.
		string str = this.m_ui_container["create_alliance_nickname_insert"].input.value.ToUpper();
		if (!string.IsNullOrEmpty(str))
		{
			this.m_ui_container["create_alliance_nickname_insert"].input.value = str;
		}
		this.HandleName();
	}

	private void HandleName()
	{
		if (this.IsEmpty())
		{
			this.m_ui_container["can_create_button_status"].active = false;
			this.m_ui_container["can_not_create_button_status"].active = true;
		}
		else
		{
			this.m_ui_container["can_create_button_status"].active = true;
			this.m_ui_container["can_not_create_button_status"].active = false;
		}
	}

	private bool IsEmpty()
	{
		bool ret = false;
		string content = this.m_ui_container["create_alliance_name_insert"].input.value;
		string nickname = this.m_ui_container["create_alliance_nickname_insert"].input.value;
		// The description is optional; only a blank name or nickname blocks creating.
		ret = (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(nickname));
		return ret;
	}

	private void ContentInputCallBack()
	{
		// Typing in the description puts the window back to offset 0.
		Util.ChangeWindowPos("AllianceCreate", 0, false);
	}

	private void ContentTouchCallBack()
	{
		Util.ChangeWindowPos("AllianceCreate", 290, false);
		// Unlike the single-line fields, the native edit box is sized to desc_widget.
		this.m_ui_container["create_alliance_desc_insert"].nativeEdit.SetRectNative(this.m_ui_container["create_alliance_desc_insert"]["desc_widget"].transform);
	}
}
