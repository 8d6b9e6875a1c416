/*
 * Shows a countdown window whose single error_page counts down the time left on the buff with id
 * 246, then closes itself at zero. SetErrorPage computes the seconds left from that buff's end
 * time and the game clock and shows them with label 33228. It then starts UpdateErrorPage once per
 * second through InvokeRepeating. view_close and the tick itself cancel the repetition.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CountDownView : WindowBaseView {
    #region 私有变量
    private static string[] needAddWidgetObj = { "error_page" };
    #endregion

    #region 公共接口
    UIPlayTween m_play_tween;
    TabGroup m_count_down_window_tab_group = new TabGroup();
    long m_time_left;

    public override void view_init(Hashtable hash_param) {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        //点击进入界面时
        m_count_down_window_tab_group.AddTab(m_ui_container["error_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        //取得打开状态
        int page_state = 0;
        // page_state is fixed at 0, so opening always shows the error page.
        switch (page_state) {
            case 0:
                SetErrorPage(hash_param);
                break;
            default:
                break;
        }

        yield break;
    }
    public override IEnumerator view_close(Hashtable hash_param) {
        BoxCollider box_collider = UiUtil.SetClickable(base.transform, false);
        if (box_collider != null) {
            box_collider.enabled = true;
        }
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        CancelInvoke();
        yield break;
    }
    #endregion

    #region 打开不同分页
    void SetErrorPage(Hashtable hash_param) {
        // Cancelling first keeps a reopened window from running two ticks at once.
        CancelInvoke("UpdateErrorPage");
        m_count_down_window_tab_group.SetTab("error_page");

        BuffInfoBrief shield_buff = default(BuffInfoBrief);
        foreach (BuffInfoBrief item in BuffInfoModel.GetBuffBriefList()) {
            if (item.m_id == 246) {
                shield_buff = item;
                break;
            }
        }

        m_time_left = shield_buff.m_end_time - TimerManager.GameTime();
        m_ui_container["normal_tab"]["normal_desc"].text = DocmData.GetEscLabel(33228, Util.SecToDHMS(m_time_left));

        InvokeRepeating("UpdateErrorPage", 1f, 1f);
    }

    /// <summary>
    /// Each tick stops if the page is hidden, closes the window once m_time_left reaches 0, and
    /// otherwise decrements and redraws. For example, starting at 3 it shows 2, 1 and 0, then
    /// closes on the fourth tick.
    /// </summary>
    void UpdateErrorPage() {
        if (!m_ui_container["error_page"].active) {
            CancelInvoke("UpdateErrorPage");
            return;
        }
        if (m_time_left <= 0) {
            MsgManager.Broadcast(MsgHelper.Action("CountDown", "action_close"), new Hashtable());
            CancelInvoke("UpdateErrorPage");
            return;
        }
        m_time_left--;

        m_ui_container["normal_tab"]["normal_desc"].text = DocmData.GetEscLabel(33228, Util.SecToDHMS(m_time_left));
    }
    #endregion

    public void view_center_btn(Hashtable hash_param) {
    }
}
