/*
 * Shows a one-page tip window. Init registers "tip_page" in the UI container and as the only tab
 * of a TabGroup, and points the root's UIPlayTween at the root itself. Open makes the root
 * clickable and active, plays the tween forward and selects the tip tab. Close turns clicking off,
 * plays the tween backward and cancels pending Invoke calls.
 */
using UnityEngine;
using System.Collections;

public class AllianceNewhandQuitTipView : WindowBaseView
{
	private static string[] needAddWidgetObj = {
		"tip_page",
		};
    private UIPlayTween m_play_tween;
    private TabGroup m_alliance_newhand_quit_tip_tab_group = new TabGroup();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_alliance_newhand_quit_tip_tab_group.AddTab(m_ui_container["tip_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;

        switch (page_state)
        {
            case 0:
                SetTipPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // SetClickable returns a box collider, and that collider is switched back on even though
        // clicking is turned off for the rest.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
            max_box_collider.enabled = true;

		// Without a tween, the root is hidden at once instead of animating out.
		if (m_play_tween != null)
			m_play_tween.Play(false);
		else
			m_ui_container[m_trans].active = false;

        CancelInvoke();
        yield break;
    }

    void SetTipPage(Hashtable hash_param) 
    {
        m_alliance_newhand_quit_tip_tab_group.SetTab("tip_page");
    }

}
