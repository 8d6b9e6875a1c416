/*
 * Draws the error dialog from the parameter table prepared by ErrorCtl. view_init caches the named
 * UI parts once and groups the four dialog tabs into one TabGroup. view_open plays the tween
 * forward, chooses the tab from "status" and fills in text, button labels and sprites. view_close
 * plays the tween backward.
 */
using System;
using System.Collections;

using UnityEngine;


public class ErrorView : WindowBaseView {
    /// <summary>
    /// Holds the four dialog tabs; SetTab switches between them by their transforms.
    /// </summary>
    TabGroup m_status = new TabGroup();

    UIPlayTween m_play_tween;
    /// <summary>
    /// Member values 0 to 3 are the "status" numbers that ErrorCtl.action_open limits the dialog
    /// to.
    /// </summary>
    public enum ERROR_TYPE {
        NORMAL,           // 普通消息框
        RECOMMEND_UPDATE, // 可以更新
        PAY_FAIL,         // 充值失败
        FORCE_UPDATE,     // 必须更新
    }

    public override void view_init(Hashtable map) {

        m_ui_container.Prepare(new string[]{"error_tab_root","must_update_tab","recommend_update_tab","normal_tab"
            ,"fail_to_pay_tab","must_desc","recommend_desc","normal_desc","fail_to_pay_desc","info_root"});

        m_status.AddTab(m_ui_container["must_update_tab"].transform);
        m_status.AddTab(m_ui_container["recommend_update_tab"].transform);
        m_status.AddTab(m_ui_container["normal_tab"].transform);
        m_status.AddTab(m_ui_container["fail_to_pay_tab"].transform);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Window depth is fixed at LAYER_BASIC+95.
        window_depth = Const.LAYER_BASIC+95;
    }

    public override IEnumerator view_open(Hashtable map) {
        Util.SetActive(m_trans, true);
        // The tween is optional; when the root has no UIPlayTween the dialog simply appears
        // without animation.
        if(m_play_tween != null) {
            m_play_tween.Play(true);
        }

        // 1.设置状态
        int status = (int)map["status"];

        //2. 设置文本
        string error_info = (string)map["err_desc"];

        // The title is set only when one is given; otherwise title_lb keeps whatever text it had.
        if(map.ContainsKey("err_title")) {
            string error_title = (string)map["err_title"];
            m_ui_container["info_root"]["title_lb"].text = error_title;
        }

        switch(status) {
            case (int)ERROR_TYPE.NORMAL:
                m_status.SetTab( m_ui_container["normal_tab"].transform );
                m_ui_container["normal_desc"].text = error_info;
                // ErrorCtl always supplies "button_num" for status 0, defaulting to 1.
                int button_num = (int)map["button_num"];
                //一个按钮
                if(button_num == 1) {
                    m_ui_container["one_button_tab"].active = true;
                    m_ui_container["two_button_tab"].active = false;
                    string center_lb = (string)map["center_lb"];
                    if(!String.IsNullOrEmpty(center_lb)) {
                        m_ui_container["one_button_tab"]["center_btn"].text = center_lb;
                    }
                }
                else
                //两个按钮
                {
                    m_ui_container["two_button_tab"].active = true;
                    m_ui_container["one_button_tab"].active = false;
                    string left_lb = (string)map["left_lb"];
                    if(!String.IsNullOrEmpty(left_lb)) {
                        m_ui_container["two_button_tab"]["left_btn"].text = left_lb;
                    }

                    // Default sprites apply when the caller gives none: "btn_common_90" on the
                    // left, "btn_red_90" on the right.
                    string left_btn_sp = "btn_common_90";
                    if(map.Contains("left_btn_sp")) {
                        left_btn_sp = (string)map["left_btn_sp"];
                    }
                    m_ui_container["two_button_tab"]["left_btn"].sprite = left_btn_sp;
                    string right_btn_sp = "btn_red_90";
                    if(map.Contains("right_btn_sp")) {
                        right_btn_sp = (string)map["right_btn_sp"];
                    }
                    m_ui_container["two_button_tab"]["right_btn"].sprite = right_btn_sp;

                    string right_lb = (string)map["right_lb"];
                    if(!String.IsNullOrEmpty(right_lb)) {
                        m_ui_container["two_button_tab"]["right_btn"].text = right_lb;
                    }
                }
                break;

            case (int)ERROR_TYPE.RECOMMEND_UPDATE:
                m_status.SetTab( m_ui_container["recommend_update_tab"].transform );
                m_ui_container["recommend_desc"].text = error_info;
                // ErrorCtl always sets "ok_btn_desc" for status 1, either the given text or a
                // default label.
                m_ui_container["ok_btn"]["Label"].text = (string)map["ok_btn_desc"];
                break;

            // The pay-fail and force-update tabs show only the description; no button text is set
            // for them.
            case (int)ERROR_TYPE.PAY_FAIL:
                m_status.SetTab( m_ui_container["fail_to_pay_tab"].transform );
                m_ui_container["fail_to_pay_desc"].text = error_info;
                break;

            case (int)ERROR_TYPE.FORCE_UPDATE:
                m_status.SetTab( m_ui_container["must_update_tab"].transform );
                m_ui_container["must_desc"].text = error_info;
                break;
        }
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map) {
        if(m_play_tween != null) {
            m_play_tween.Play(false);
        }
        yield return false;
    }
}
