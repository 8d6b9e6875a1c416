/*
 * Renders the maintenance window from the MaintainInfo that the open parameters carry under
 * "maintain". The status picks one of three tabs and the label that receives m_maintain_info. The
 * OK button opens m_app_url for status 3 or 4 and broadcasts Maintain close for every status
 * except 3. Cancel always broadcasts close.
 */
using UnityEngine;
using System.Collections;
using System;

public class MaintainView : WindowBaseView
{
	private UIPlayTween play_tween;
	private TabGroupGameobject m_tab_group;
	
	private MaintainInfo m_maintain;
	
	public override void view_init(Hashtable map)
	{
		m_ui_container.Prepare(new string[]{"maintian_tab_root","must_update_tab", "recommend_update_tab", "normal_tab", "updating_desc", "recommend_desc", "normal_desc"});
		// play_tween may be null. In that case open just activates the root, and close deactivates
		// it instead of playing the tween back.
		play_tween = m_trans.GetComponent<UIPlayTween>();
		m_tab_group = m_ui_container["maintian_tab_root"].transform.GetComponent<TabGroupGameobject>();
		
		window_depth = Const.LAYER_BASIC + 100;
	}
	
	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);
		if(play_tween != null)
		{
			play_tween.Play(true);
		}
		m_maintain = (MaintainInfo)map["maintain"];
		m_ui_container["title_lb"].text = LoginModel.GetLoginAccountLabel(124);
		// A status outside 1 to 4 leaves the tab group and labels as they were after the previous
		// open.
		switch(m_maintain.m_status)
		{
		case 2://必须更新
			m_tab_group.SetTab(m_ui_container["must_update_tab"].transform);
			m_ui_container["updating_desc"].text = m_maintain.m_maintain_info;
			break;
		case 4://推荐更新
			m_tab_group.SetTab(m_ui_container["recommend_update_tab"].transform);
			m_ui_container["recommend_desc"].text = m_maintain.m_maintain_info;
			break;
		case 1://即将维护
		case 3: //内网单次
			m_tab_group.SetTab(m_ui_container["normal_tab"].transform);
			m_ui_container["normal_desc"].text =  m_maintain.m_maintain_info;
			break;
		}
		yield break;
	}
	
	public override IEnumerator view_close(Hashtable map)
	{
		if(play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}
	/// <summary>
	/// 确认
	/// </summary>
	/// <param name="map">Arguments.</param>
	private void view_ok_btn(Hashtable map)
	{
		// Status 3 returns after opening the link, so the window stays open. Status 4 opens the
		// link and then closes the window. An empty URL opens nothing in either case.
		if(m_maintain.m_status == 3)
		{
			if(!string.IsNullOrEmpty(m_maintain.m_app_url))
				Application.OpenURL(m_maintain.m_app_url);
			return;
		}
		else if(m_maintain.m_status == 4)//推荐更新
		{
			Debuger.LogWarning("m_maintain.m_app_url: " + m_maintain.m_app_url);
			if(!string.IsNullOrEmpty(m_maintain.m_app_url))
				Application.OpenURL(m_maintain.m_app_url);
		}
		
		MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_close"), null);
	}
	/// <summary>
	/// 取消
	/// </summary>
	/// <param name="map">Arguments.</param>
	private void view_cancel_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_close"), null);
	}
}
