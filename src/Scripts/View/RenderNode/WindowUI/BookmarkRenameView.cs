/*
 * Shows the add-or-rename bookmark form: a name input, three group buttons and a confirm button.
 * view_open copies the bookmark, province and create flag from the controller's map and remembers
 * the original name and type. Typing and group clicks change only the local copy. SetBtnStatus
 * shows confirm_btn when creating, or when the name or type differs from the originals; otherwise
 * it shows no_confirm_btn, which carries the same label. view_confirm_btn sends the local
 * bookmark, with its chosen type, to the controller's action_confirm.
 */
using System;
using System.Collections;
using UnityEngine;

public class BookmarkRenameView : WindowBaseView
{
	/// <summary>
	/// Optional. When the root has no UIPlayTween, closing just deactivates the root.
	/// </summary>
	private UIPlayTween play_tween;
	private bool m_is_create;
	private BookmarkBrief m_bookmark = default(BookmarkBrief);
	private string m_province = string.Empty;
	/// <summary>
	/// Baseline for HasChange, captured at each open.
	/// </summary>
	private string m_original_name;
	private int m_original_type;
	private ButtonGroup m_type_btn_group = new ButtonGroup();

	public BookmarkRenameView()
	{
	}

	public override void view_init(Hashtable map)
	{
		this.m_ui_container.Prepare(new string[]
		{
			"win_title_lb",
			"desc_lb",
			"input_bar",
			"input_lb",
			"sel_friend_group_btn",
			"sel_favourite_group_btn",
			"sel_enemy_group_btn",
			"confirm_btn"
		});
		// The three group buttons form one group, so clicking one switches the highlight away from
		// the others.
		this.m_type_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.White);
		this.m_type_btn_group.AddButtonInGroup(this.m_ui_container["sel_friend_group_btn"].transform);
		this.m_type_btn_group.AddButtonInGroup(this.m_ui_container["sel_favourite_group_btn"].transform);
		this.m_type_btn_group.AddButtonInGroup(this.m_ui_container["sel_enemy_group_btn"].transform);
		// Keeps m_bookmark.m_name in step with every edit so the confirm button state updates
		// while typing.
		this.m_ui_container["input_bar"].inputChange = new EventDelegate.Callback(this.InputChangeCallBack);
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		if (this.play_tween != null)
		{
			this.play_tween.Play(true);
		}
		this.m_bookmark = (BookmarkBrief)map["bookmark"];
		this.m_province = (string)map["province"];
		this.m_is_create = (bool)map["is_create"];
		this.m_original_name = this.m_bookmark.m_name;
		this.m_original_type = this.m_bookmark.m_type;
		this.refresh();
		yield return false;
		yield break;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield return false;
		yield break;
	}

	public IEnumerator view_sel_friend_group_btn(Hashtable map)
	{
		// Group types are 2 friend, 1 favourite and 3 enemy. refresh uses the same mapping to
		// choose the highlighted button.
		this.m_bookmark.m_type = 2;
		this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_friend_group_btn"].transform);
		this.SetBtnStatus();
		yield return null;
	}

	public IEnumerator view_sel_favourite_group_btn(Hashtable map)
	{
		this.m_bookmark.m_type = 1;
		this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_favourite_group_btn"].transform);
		this.SetBtnStatus();
		yield return null;
	}

	public IEnumerator view_sel_enemy_group_btn(Hashtable map)
	{
		this.m_bookmark.m_type = 3;
		this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_enemy_group_btn"].transform);
		this.SetBtnStatus();
		yield return null;
	}

	public IEnumerator view_confirm_btn(Hashtable map)
	{
		// input_value comes from the controller's action_confirm_btn, which read it from input_lb.
		this.m_bookmark.m_name = (string)map["input_value"];
		Hashtable param = new Hashtable();
		param.Add("bookmark", this.m_bookmark);
		yield return MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_confirm"), param);
		yield break;
	}

	private void refresh()
	{
		this.m_ui_container["sel_friend_group_btn"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_SELECTED, 2);
		this.m_ui_container["sel_enemy_group_btn"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_SELECTED, 3);
		this.m_ui_container["sel_favourite_group_btn"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_SELECTED, 1);
		if (this.m_is_create)
		{
			this.m_ui_container["win_title_lb"].text = DocmData.GetLabel(35011);
		}
		else
		{
			this.m_ui_container["win_title_lb"].text = DocmData.GetLabel(35015);
		}
		// Escape arguments are "sid&x&y". For example, server 3 at (120, 45) gives "3&120&45".
		this.m_ui_container["desc_lb"].text = DocmData.GetEscLabel(60020, string.Concat(new string[]
		{
			this.m_bookmark.m_sid.ToString(),
			"&",
			this.m_bookmark.m_coord.m_x.ToString(),
			"&",
			this.m_bookmark.m_coord.m_y.ToString()
		}));
		this.m_ui_container["input_bar"].input.value = this.m_bookmark.m_name;
		this.m_ui_container["input_lb"].text = this.m_bookmark.m_name;
		int type = this.m_bookmark.m_type;
		// Types other than 2 and 3 fall through to the favourite button.
		if (type != 2)
		{
			if (type != 3)
			{
				this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_favourite_group_btn"].transform);
			}
			else
			{
				this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_enemy_group_btn"].transform);
			}
		}
		else
		{
			this.m_type_btn_group.ClickOnObject(this.m_ui_container["sel_friend_group_btn"].transform);
		}
		// Both buttons get the same label because SetBtnStatus shows exactly one of them.
		if (this.m_is_create)
		{
			this.m_ui_container["confirm_btn"].text = DocmData.GetLabel(0x3B);
			this.m_ui_container["no_confirm_btn"].text = DocmData.GetLabel(0x3B);
		}
		else
		{
			this.m_ui_container["confirm_btn"].text = DocmData.GetLabel(35014);
			this.m_ui_container["no_confirm_btn"].text = DocmData.GetLabel(35014);
		}
		this.SetBtnStatus();
	}

	private void InputChangeCallBack()
	{
		this.m_bookmark.m_name = this.m_ui_container["input_bar"].input.value;
		this.SetBtnStatus();
	}

	private bool HasChange()
	{
		// Example: opened with name "Base" and type 1, choosing enemy sets type 3, so this returns
		// true even with the name unchanged. Switching back to favourite makes it false again.
		return this.m_bookmark.m_name != this.m_original_name || this.m_bookmark.m_type != this.m_original_type;
	}

	private void SetBtnStatus()
	{
		// In create mode confirm is always shown, even before any edit.
		if (this.m_is_create || this.HasChange())
		{
			this.m_ui_container["confirm_btn"].active = true;
			this.m_ui_container["no_confirm_btn"].active = false;
		}
		else
		{
			this.m_ui_container["confirm_btn"].active = false;
			this.m_ui_container["no_confirm_btn"].active = true;
		}
	}
}
