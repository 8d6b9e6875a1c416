/*
 * Shows a notice-posting window whose text box sits inside a vertical scroll view. Init wires the
 * text box's change, touch and input callbacks and takes the counter limit from the input's
 * character limit. Open clears the text, refreshes the counter and send button, updates the scroll
 * view and focuses the text box. Touching the box shifts the window by 200 through
 * Util.ChangeWindowPos, and the input callback moves it back to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PostNoticeView : WindowBaseView
{
	private static string[] needAddWidgetObj = new string[] { "root_page" };

	private int MAX_CONTENT_NUM;

	private UIPlayTween m_play_tween;

	private CameraView m_alliancedescription_scroll_view = new CameraView();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_alliancedescription_scroll_view.Init(m_ui_container["alliancedescription_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_ui_container["alliancedescription_scroll_view"]["text_box"].inputChange = InputChange;
		m_ui_container["alliancedescription_scroll_view"]["text_box"].touchCallBack = TouchCalllBack;
		m_ui_container["alliancedescription_scroll_view"]["text_box"].inputCallBack = InputCalllBack;
		// The counter's cap follows the input widget's characterLimit rather than a constant in
		// this class.
		MAX_CONTENT_NUM = m_ui_container["alliancedescription_scroll_view"]["text_box"].input.characterLimit;
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		SetRootPage(hash_param);
		// Selecting the text box and calling OnClick puts focus in the input as soon as the window
		// opens.
		UICamera.selectedObject = m_ui_container["alliancedescription_scroll_view"]["text_box"].gameObject;
		m_ui_container["alliancedescription_scroll_view"]["text_box"].input.OnClick();
		// The text was just cleared, so the send button starts hidden; InputChange has already set
		// the same state.
		m_ui_container["send_btn"].active = false;
		m_ui_container["not_send_btn"].active = true;
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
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

	private void SetRootPage(Hashtable hash_param)
	{
		// Both the input value and the label are cleared, because InputChange reads the label, not
		// the input.
		m_ui_container["alliancedescription_scroll_view"]["text_box"].input.value = string.Empty;
		m_ui_container["alliancedescription_scroll_view"]["alliance_desc"].text = string.Empty;
		InputChange();
		m_alliancedescription_scroll_view.UpdateView(true, false, true);
	}

	private void InputChange()
	{
		string text = m_ui_container["alliancedescription_scroll_view"]["alliance_desc"].text;
		// An empty label shows the disabled button and hides the real send button, so nothing can
		// be sent while the text is empty.
		if (string.IsNullOrEmpty(text))
		{
			m_ui_container["send_btn"].active = false;
			m_ui_container["not_send_btn"].active = true;
		}
		else
		{
			m_ui_container["send_btn"].active = true;
			m_ui_container["not_send_btn"].active = false;
		}
		int length = text.Length;
		string text2;
		// Example with a limit of 200: 150 characters gives "150/200" in one color, while 200
		// characters colors "200" separately before wrapping the whole counter in the outer color.
		if (length >= MAX_CONTENT_NUM)
		{
			text2 = UiUtil.InsertColorForString(UtilColor.UnitTextUIColor, UiUtil.InsertColorForString(UtilColor.UnityTextUIColor, length.ToString()) + "/" + MAX_CONTENT_NUM);
		}
		else
		{
			text2 = UiUtil.InsertColorForString(UtilColor.UnitTextUIColor, string.Concat(length, "/", MAX_CONTENT_NUM));
		}
		m_ui_container["bg_root"]["text_desc"].text = text2;
	}

	private void TouchCalllBack()
	{
		Util.ChangeWindowPos("PostNotice", 200, false);
		// Places the native edit control over desc_widget after the window has moved.
		m_ui_container["alliancedescription_scroll_view"]["text_box"].nativeEdit.SetRectNative(m_ui_container["desc_widget"].transform);
	}

	private void InputCalllBack()
	{
		Util.ChangeWindowPos("PostNotice", 0, false);
	}
}
