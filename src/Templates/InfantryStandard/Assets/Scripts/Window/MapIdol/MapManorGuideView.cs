/*
 * Shows the guide window's pictures. P1 to P3 get idol icons 0 to 2, and V1 gets the throne icon
 * for the player's server, matching the parent names the guide controller parses on click. Opening
 * activates the window before playing its tween forward. Closing plays the tween backwards if
 * there is one, and deactivates the window either way.
 */
using UnityEngine;
using System.Collections;

public class MapManorGuideView : WindowBaseView {
	
	private UIPlayTween m_tween;

	string[] needAddWidgetObj = new string[]{"P1", "P2", "P3", "V1", "bg"};

	public override void view_init(Hashtable hash_param) {
		base.view_init(hash_param);
		m_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(needAddWidgetObj);
	}
	
	public override IEnumerator view_open(Hashtable hash_param) {
		m_ui_container[m_trans].active = true;
		if (null != m_tween) {
			m_tween.Play(true);
		}

		int svr_id = UserData.GetServerId();
		m_ui_container["P1"]["img"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, 0);
		m_ui_container["P2"]["img"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, 1);
		m_ui_container["P3"]["img"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, 2);
		m_ui_container["V1"]["img"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_THRONE_ICON, ServerModel.GetSerManorResId(svr_id));
		m_ui_container["bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 135);


		yield break;
	}
	
	public override IEnumerator view_close(Hashtable hash_param) {


		if (null != m_tween) {
			m_tween.Play(false);
			m_ui_container[m_trans].active = false;
		} else {
			m_ui_container[m_trans].active = false;
		}
		
		yield break;
	}
}
