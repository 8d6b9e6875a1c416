/*
 * Draws the rally lock popup. view_init prepares the page widget, aims the tween at the window
 * root and registers the page in a tab group. view_open makes the window clickable, plays the
 * tween forward and fills the page from the two items the controller stored. For each item it
 * shows either the owned count with its icon or the gem price, depending on whether any are owned.
 * A once-a-second timer then runs and cancels itself once the page is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RallyLockView : WindowBaseView
{
	UIPlayTween m_play_tween;
	TabGroup m_rallly_lock_tab_group = new TabGroup ();
	/// <summary>
	/// Widgets prepared on init. "RallyLock_page" is also the tab key that SetRallyLockPage
	/// selects.
	/// </summary>
	static string[] needAddWidgetObj = new string[]
		{
		"RallyLock_page"
		};
	public override void view_init (Hashtable hash_param)
	{
		base.view_init (hash_param);
		m_ui_container.Prepare (needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		// The window root must carry a UIPlayTween, since the result is used here without a null
		// check.
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_rallly_lock_tab_group.AddTab(m_ui_container ["RallyLock_page"].transform);
	}
	
	public override IEnumerator view_open (Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container [m_trans].active = true;
		m_play_tween.Play (true);
		// page_state is a constant, so the switch always takes the RALLY_LOCK branch.
		int page_state = (int)RALLY_LOCK_PAGE_TYPE.RALLY_LOCK;
		switch (page_state)
		{
		case (int)RALLY_LOCK_PAGE_TYPE.RALLY_LOCK:
			SetRallyLockPage (hash_param);
			break;
		}

		yield break;
	}
	
	public override IEnumerator view_close (Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable (transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (m_play_tween != null)
		{
			m_play_tween.Play (false);
		} else
		{
			// The root is turned off directly only when there is no tween to play in reverse.
			m_ui_container [m_trans].active = false;
		}

		yield break;
	}

	void SetRallyLockPage (Hashtable hash_param)
	{
		// Any earlier timer is cancelled first, so reopening the page does not stack repeating
		// calls.
		CancelInvoke ("UpdateRallyLockPage");
		m_rallly_lock_tab_group.SetTab ("RallyLock_page");
		m_ui_container ["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(43002);
		// Both items must be in the table, since the controller adds them before RenderView. A
		// missing key gives null and throws at the m_own check.
		Item private_item = (Item)hash_param ["private_item"];
		Item public_item = (Item)hash_param ["public_item"];

		#region private_status
		// An m_own of 1 or more selects the can_use tab with the count. An m_own of 0 or less
		// selects the buy tab with the price.
		if (private_item.m_own > 0)
		{
			m_ui_container ["private_status_root"]["can_use_status"].SetTab ();

			m_ui_container ["private_status_root"]["can_use_status"]["item_icon"].icon = private_item.m_icon_name;
			m_ui_container ["private_status_root"]["can_use_status"]["item_own_desc"].text = private_item.m_own.ToString ();

			DataUtil.SetBtnInnerInfo (m_ui_container ["private_status_root"]["can_use_status"]["own_root"].transform);

		} else
		{
			m_ui_container ["private_status_root"]["buy_status"].SetTab ();
			m_ui_container ["private_status_root"]["buy_status"]["gem_num_desc"].text = Util.LongValueToCommaString (private_item.m_price);
			DataUtil.SetBtnInnerInfo (m_ui_container ["private_status_root"]["buy_status"]["gem_root"].transform);
		}
		#endregion

		#region public_status
		// The public item follows the same owned-or-buy choice, under public_status_root.
		if (public_item.m_own > 0)
		{
			m_ui_container ["public_status_root"]["can_use_status"].SetTab ();

			m_ui_container["public_status_root"]["can_use_status"]["item_icon"].icon = public_item.m_icon_name;
			m_ui_container["public_status_root"]["can_use_status"]["item_own_desc"].text = public_item.m_own.ToString ();

			DataUtil.SetBtnInnerInfo (m_ui_container ["public_status_root"]["can_use_status"]["own_root"].transform);
		} else
		{
			m_ui_container ["public_status_root"]["buy_status"].SetTab ();
			m_ui_container ["public_status_root"]["buy_status"]["gem_num_desc"].text = Util.LongValueToCommaString (public_item.m_price);
			DataUtil.SetBtnInnerInfo (m_ui_container ["public_status_root"]["buy_status"]["gem_root"].transform);
		}
		#endregion

		// The first call comes after one second, and then one follows every second.
		InvokeRepeating ("UpdateRallyLockPage", 1, 1);
	}
	
	void  UpdateRallyLockPage ()
	{
		// The only work is stopping itself once the page is no longer active.
		if (!m_ui_container ["RallyLock_page"].active)
		{
			CancelInvoke ("UpdateRallyLockPage");
			return;
		}
	}



	/// <summary>
	/// The view-side button handlers change nothing, because the controller closes the window
	/// through a broadcast.
	/// </summary>
	public void view_close_btn (Hashtable hash_param)
	{
		
		
	}	
	public void view_private_btn (Hashtable hash_param)
	{
		
	}	
	public void view_unlock_btn (Hashtable hash_param)
	{
		
	}
	public void view_public_btn (Hashtable hash_param)
	{

	}
	
	public void view_buy_btn (Hashtable hash_param)
	{
		
	}
}
