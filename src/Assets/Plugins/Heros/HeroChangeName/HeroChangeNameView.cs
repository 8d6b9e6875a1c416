/*
 * Draws the rename window. view_init caches the tween, prepares the named widgets, puts three
 * button panels in a tab group so that only one shows at a time, and hooks the input's change
 * event. view_open takes the item, current name and first_open flag from the controller's map,
 * prefills the input with the name and picks a panel. OnChangeCallback repeats that choice on
 * every edit: an unchanged name gives cant_use_status, an owned item gives use_status with the
 * count, and otherwise buy_use_status with the gem price. view_close clears the flag and plays the
 * tween backwards.
 */
using System.Collections;
using UnityEngine;

public class HeroChangeNameView : WindowBaseView
{
	/// <summary>
	/// Filled in the static constructor; Prepare must receive these names before the container
	/// lookups below.
	/// </summary>
	private static string[] needAddWidgetObj;

	private UIPlayTween play_tween;

	private Item m_item;

	private string m_name = string.Empty;

	/// <summary>
	/// Set from the map in view_open; once cleared, OnTouchCallback does nothing.
	/// </summary>
	private bool first_open;

	private TabGroup m_btn_tab = new TabGroup();

	public override void view_init(Hashtable map)
	{
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_ui_container.Prepare(HeroChangeNameView.needAddWidgetObj);
		this.m_btn_tab.AddTab(this.m_ui_container["buy_use_status"].transform);
		this.m_btn_tab.AddTab(this.m_ui_container["use_status"].transform);
		this.m_btn_tab.AddTab(this.m_ui_container["cant_use_status"].transform);
		// Each edit of the input runs OnChangeCallback, so the shown panel follows the typed text.
		this.m_ui_container["change_name_input"].inputChange = new EventDelegate.Callback(this.OnChangeCallback);
	}

	private void OnTouchCallback()
	{
		// Runs once: the label text, the input value, the default text and the native edit are all
		// cleared, so none of them still shows the prefilled name.
		if (this.first_open)
		{
			this.first_open = false;
			this.m_ui_container["change_name_input"].text = string.Empty;
			this.m_ui_container["change_name_input"].input.value = string.Empty;
			this.m_ui_container["change_name_input"].input.defaultText = string.Empty;
			this.m_ui_container["change_name_input"].nativeEdit.SetTextNative(string.Empty);
		}
	}

	private void OnChangeCallback()
	{
		// Example: with m_name "Rex", typing "Rex" shows cant_use_status; typing "Rexa" shows
		// use_status if m_own is 2, or buy_use_status with the current price if m_own is 0.
		if (this.m_name == this.m_ui_container["change_name_input"].input.value)
		{
			this.m_btn_tab.SetTab(this.m_ui_container["cant_use_status"].transform);
		}
		else if (this.m_item.m_own > 0)
		{
			this.m_btn_tab.SetTab(this.m_ui_container["use_status"].transform);
			this.m_ui_container["own_num"].text = DocmData.GetEscLabel(38, this.m_item.m_own.ToString());
			DataUtil.SetBtnInnerInfo(this.m_ui_container["item_info"].transform);
		}
		else
		{
			this.m_btn_tab.SetTab(this.m_ui_container["buy_use_status"].transform);
			this.m_ui_container["gem_lb"].text = ItemModel.GetItemNowPrice(this.m_item.m_id).ToString();
			DataUtil.SetBtnInnerInfo(this.m_ui_container["buy_use_gem"].transform);
		}
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		this.play_tween.Play(true);
		this.m_item = (Item)map["item"];
		this.m_name = (string)map["name"];
		this.first_open = (bool)map["first_open"];
		this.m_ui_container["change_name_input"].text = this.m_name;
		this.m_ui_container["change_name_input"].input.value = this.m_name;
		this.m_ui_container["change_name_input"].input.defaultText = this.m_name;
		// The comparison uses the value prefilled just above, so on open the other two panels
		// normally appear only after the text changes.
		if (this.m_name == this.m_ui_container["change_name_input"].input.value)
		{
			this.m_btn_tab.SetTab(this.m_ui_container["cant_use_status"].transform);
		}
		else if (this.m_item.m_own > 0)
		{
			this.m_btn_tab.SetTab(this.m_ui_container["use_status"].transform);
			this.m_ui_container["own_num"].text = DocmData.GetEscLabel(38, this.m_item.m_own.ToString());
			DataUtil.SetBtnInnerInfo(this.m_ui_container["item_info"].transform);
		}
		else
		{
			this.m_btn_tab.SetTab(this.m_ui_container["buy_use_status"].transform);
			this.m_ui_container["gem_lb"].text = ItemModel.GetItemNowPrice(this.m_item.m_id).ToString();
			DataUtil.SetBtnInnerInfo(this.m_ui_container["buy_use_gem"].transform);
		}
		this.m_ui_container["change_name_input"].input.OnClick();
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// view_open sets the flag again from the map on the next opening.
		this.first_open = false;
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			// This fallback runs when view_init found no UIPlayTween on the window.
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	static HeroChangeNameView()
	{
		HeroChangeNameView.needAddWidgetObj = new string[]
		{
			"item_info",
			"buy_use_gem",
			"gem_lb",
			"own_num",
			"buy_use_status",
			"use_status",
			"change_name_input"
		};
	}
}
