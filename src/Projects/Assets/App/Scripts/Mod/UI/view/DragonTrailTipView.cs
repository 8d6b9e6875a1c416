/*
 * Shows the dragon trial tip page with one of three texts and pictures, chosen from the
 * DragonTrialBaseInfo that the controller puts under "dragon_info". The "no dragon" check comes
 * first, then the preparing and waiting trial statuses. In the waiting case, m_time_left holds the
 * seconds until the trial opens, and a one-second InvokeRepeating of set_time_desc counts it down
 * on screen. When the countdown runs out, the window closes itself through the "DragonTrailTip"
 * action_close message. The timer also stops itself once the window's root is no longer active.
 */
using System.Collections;
using System.Collections.Generic;
using System;
/// <summary>
/// 龙试炼提示窗口
/// </summary>
public class DragonTrailTipView : WindowBaseView
{
    UIPlayTween m_play_tween;
    TabGroup m_dragon_trail_tip_window_tab_group = new TabGroup();
    /// <summary>
    /// These are seconds left, set when the waiting page is filled and lowered by one on each
    /// set_time_desc call, not re-read from the clock.
    /// </summary>
    private long m_time_left = 0;
    public DragonTrailTipView()
    {
    }
    private static string[] needAddWidgetObj = {
        "dragon_trail_tip_page"
    };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // The named child must be prepared before the tab group looks it up below.
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_dragon_trail_tip_window_tab_group.AddTab(m_ui_container["dragon_trail_tip_page"].transform);
    }
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        // Playing the tween forward shows the window; view_close plays it backward.
        m_play_tween.Play(true);
        SetDragonTrailTipPage(hash_param);
        yield break;
    }
    public override IEnumerator view_close(Hashtable hash_param)
    {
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
    private void SetDragonTrailTipPage(Hashtable hash_param)
    {
        m_dragon_trail_tip_window_tab_group.SetTab("dragon_trail_tip_page");
        DragonTrialBaseInfo dragon_info = (DragonTrialBaseInfo)hash_param["dragon_info"];
        // This is checked before the trial status, so a player without a dragon at the base always
        // sees this text whatever the status.
        if (!dragon_info.m_player_has_dragon)
        {
            //玩家主基地没有主龙或者龙不在基地
            m_ui_container["pop_window_center"]["information_desc"].text = DocmData.GetLabel(65039);
            m_ui_container["pop_window_center"]["information_icon"].icon =
    DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, TextureName.REPORT_ILLUST_32);
            m_ui_container["pop_window_center"]["time_desc"].text = DocmData.GetLabel(14130);

        }
        else if (dragon_info.m_dragon_trial_status == (int)DragonTrialStatus.DragonTrialPreparing)
        {
            //玩家主龙已经在基地，活动未开始
            m_ui_container["pop_window_center"]["information_desc"].text = DocmData.GetLabel(65003);
            m_ui_container["pop_window_center"]["information_icon"].icon =
    DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, TextureName.REPORT_ILLUST_32);
            m_ui_container["pop_window_center"]["time_desc"].text = DocmData.GetLabel(14130);
        }
        else if (dragon_info.m_dragon_trial_status == (int)DragonTrialStatus.DragonTrialOpen)
        {
            // For example, an open time of 1000 and a game time of 940 give 60 seconds, shown at
            // once and then counted down.
            m_time_left = dragon_info.m_dragon_trial_open_time - TimerManager.GameTime();
            //玩家主龙已经在基地，活动已经开放，但是还没到投票时间
            m_ui_container["pop_window_center"]["information_desc"].text = DocmData.GetLabel(65003);
            m_ui_container["pop_window_center"]["information_icon"].icon =
    DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, TextureName.REPORT_ILLUST_33);
            m_ui_container["pop_window_center"]["time_desc"].text = DocmData.GetEscLabel(65080, Util.SecToDHMS(m_time_left));
            // Cancelling first keeps a reopened window from running two timers, which would take
            // two seconds off per second.
            CancelInvoke("set_time_desc");
            InvokeRepeating("set_time_desc", 1f, 1f);
        }
    }
    private void set_time_desc()
    {
        // The timer stops itself once the window is hidden, so it does not keep ticking after
        // close.
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("set_time_desc");
            return;
        }
        m_time_left -= 1;
        // A time already at or below zero when the page opened closes the window on the first
        // tick.
        if (m_time_left > 0)
        {
            m_ui_container["pop_window_center"]["time_desc"].text = DocmData.GetEscLabel(65080, Util.SecToDHMS(m_time_left));
        }
        else
        {
            //倒计时结束直接关闭确认框
            CancelInvoke("set_time_desc");
            MsgManager.Broadcast(MsgHelper.Action("DragonTrailTip", "action_close"));
        }
    }
}
