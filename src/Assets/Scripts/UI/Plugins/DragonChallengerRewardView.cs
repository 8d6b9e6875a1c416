/*
 * Renders the reward window from the reward its controller supplies, showing the reward's name and
 * icon on the single mystery gift page. Open plays the entry tween; close plays it backwards, or
 * hides the root when there is no tween. The button view hooks take no action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonChallengerRewardView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private TabGroup m_dragon_challenger_reward_window_tab_group = new TabGroup();

    public DragonChallengerRewardView()
    {
    }

    private static string[] needAddWidgetObj = new string[] { "mystery_gift_page", "info_root"  };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_dragon_challenger_reward_window_tab_group.AddTab(m_ui_container["mystery_gift_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // page_state is fixed at 0, so the mystery gift page is the only branch ever taken.
        int page_state = 0;
        switch (page_state)
        {
            case 0:
                SetMysteryGiftPage(hash_param);
                break;
            default:
                break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        //prevent from click
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null)
            m_play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;
        CancelInvoke();
        yield break;
    }

    private void SetMysteryGiftPage(Hashtable hash_param)
    {
        m_dragon_challenger_reward_window_tab_group.SetTab("mystery_gift_page");
        m_ui_container["info_root"]["bg_left"].icon = DataUtil.GetIconName(1001, 33);
        // The reward key is required; the controller's action_open adds it before rendering.
        Reward reward = (Reward)hash_param["reward"];
        m_ui_container["can_collect_tab"]["reward_desc"].text = reward.m_name;
        m_ui_container["can_collect_tab"]["reward_icon"].icon = reward.m_icon_name;
    }

    /// <summary>
    /// Does nothing; the controller's action_close_btn does the closing.
    /// </summary>
    public void view_close_btn (Hashtable hash_param)
    {

    }

    public void view_open_btn(Hashtable hash_param)
    { 
        
    }
}
