/*
 * Shows the knight experience window: a header with level and exp bar, and one row per exp item in
 * an owned or need-buy state. view_open reads RE_POS and fills the page through SetPopWindowPage,
 * which stores the detail and item list and builds the rows. Once opening has finished, every
 * frame ProgressGrowUp moves the displayed exp from m_pre_total_exp toward the knight's total,
 * stepping levels, replaying the effect, and broadcasting KnightExp close once max level is shown.
 * While a request waits, buttons are grayed and the pressed one is swapped for a loading object
 * tracked per button type in m_load_list, which view_reset_btn clears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class KnightExpView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;
    private KnightDetail m_knight_detail;
    private List<Item> m_knight_item_list;

    /// <summary>
    /// Total exp currently shown; SetBasicInfoRoot snaps it to the knight's total when grow_up is
    /// false, and ProgressGrowUp only ever raises it.
    /// </summary>
    private int m_pre_total_exp;
    /// <summary>
    /// Gates Update so ProgressGrowUp never reads m_knight_detail before the page is filled.
    /// </summary>
    private bool m_open_finish;

    private BUTTON_TYPE m_cur_btn_type;

    private TabGroup m_knight_exp_window_tab_group = new TabGroup();
    private TabGroup m_hero_status_tab_group = new TabGroup();

    private InstantianObjList m_exp_item_list_panel_inst = new InstantianObjList();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key; SetBtnGrayRequest calls CleanLoadAnim for the type
    /// right before adding.
    /// </summary>
    private Dictionary<BUTTON_TYPE,GameObject> m_load_list = new Dictionary<BUTTON_TYPE,GameObject>();

    static string[] needAddWidgetObj = {
        "pop_window_page","exp_progress_bar","hero_status_tab_group","normal_tab_status","out_tab_status",
        "positioned_tab_status","own_item_tab_group","owned_item_tab_status","need_buy_tab_status"
    };

    public override void view_init(Hashtable hash_param) {
        base.view_init (hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;




        // init knight_exp_window_tab_group
        m_knight_exp_window_tab_group.AddTab(m_ui_container["pop_window_page"].transform);

        // init InstantianObjList
        m_exp_item_list_panel_inst.Init(m_ui_container["exp_item_list_panel"].transform,
                                        m_ui_container["exp_item_list_root"].transform, null,
                                        0, 0,
                                        1, InstantianObjList.ScrollDirection.Vertical, false);

    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        m_cur_btn_type = BUTTON_TYPE.KNIGHT_EXP;
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);


        int page_state = 0;

        // The unboxing throws if RE_POS is missing or not a bool; KnightExpCtl.action_open always
        // adds it.
        bool re_pos = (bool)hash_param[KnightWindowParam.RE_POS];


        // page_state is fixed at 0 and the switch puts default on the only case, so
        // SetPopWindowPage always runs.
        switch(page_state) {
            default:
            case (int)KtExpState.POP_WINDOW_PAGE:
                SetPopWindowPage(hash_param, false, re_pos);
                break;
        }
        // Set only after the fill, so the first Update already sees m_knight_detail and
        // m_pre_total_exp.
        m_open_finish = true;
        yield break;
    }


    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (null != max_box_collider) {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }

        m_open_finish = false;
        CancelInvoke();

        yield break;
    }

    /// <summary>
    /// grow_up true would leave the header and m_pre_total_exp untouched; the only caller here
    /// passes false.
    /// </summary>
    void SetPopWindowPage(Hashtable hash_param, bool grow_up = false, bool re_pos = true) {
        CancelInvoke("UpdatePopWindowPage");

        m_knight_exp_window_tab_group.SetTab("pop_window_page");
        m_knight_detail = (KnightDetail)hash_param[KnightWindowParam.KNIGHT_DETAIL];

        SetHeroItem(hash_param, grow_up);

        m_knight_item_list = (List<Item>)hash_param[KnightWindowParam.KNIGHT_ITEM_LIST];

        List<Transform> list_trans = new List<Transform>();

        m_exp_item_list_panel_inst.GopInstantiate(m_knight_item_list.Count,
                                                  ref list_trans, re_pos, false, null);

        for (int i = 0; i < list_trans.Count; ++i) {
            SetExpItem(list_trans[i],i);
        }

        // Hidden on every fill so PlayExpEffect's off-then-on toggle starts the effect fresh.
        m_ui_container["effect_root"].active = false;

        InvokeRepeating("UpdatePopWindowPage", 1.0f, 1.0f);
    }
    private void UpdatePopWindowPage() {
        if (!m_ui_container["pop_window_page"].active) {
            CancelInvoke("UpdatePopWindowPage");
            return;
        }
    }

    void Update() {
        if (!m_open_finish) {
            return;
        }

        ProgressGrowUp();
    }

    /// <summary>
    /// Runs each frame but does nothing once the shown total has caught up with the knight's total.
    /// </summary>
    void ProgressGrowUp() {
        int nowTotalExp = m_knight_detail.m_total_exp;

        if (nowTotalExp > m_pre_total_exp) {
            //　第一次計算應顯示等級
            int now_level = KnightModel.KnightExpToLevel(m_pre_total_exp);

            int next_level_need_exp = KnightModel.GetKnightNextLevelExp(now_level);

            // Speed is one level's worth of exp per 0.3 s; with 300 needed, 1000 per second, so at
            // deltaTime 0.016 the step is 16.
            float whole_time = next_level_need_exp / 0.3f;

            int incress_num = (int)(whole_time * Time.deltaTime);

            // Truncation can give 0 at high frame rates or small levels, so the step is at least 1
            // exp per frame.
            if (incress_num <= 0) {
                incress_num = 1;
            }

            m_pre_total_exp = m_pre_total_exp + incress_num;

            // Clamped so the shown total never passes the real one.
            if (m_pre_total_exp > nowTotalExp) {
                m_pre_total_exp = nowTotalExp;
            }

            int pgrs_exp_val = KnightModel.GetCurLevelExp(m_pre_total_exp, now_level);

            float pgrs_val = (float)(pgrs_exp_val * 1.0 / next_level_need_exp);

            // A fraction of 1 or more means a level was crossed: 1.2 becomes 0.2, the level and
            // its figures are recomputed from the new total, and the effect plays.
            if (pgrs_val >= 1.0f) {
                pgrs_val --;
                now_level = KnightModel.KnightExpToLevel(m_pre_total_exp);

                next_level_need_exp = KnightModel.GetKnightNextLevelExp(now_level);

                pgrs_exp_val = KnightModel.GetCurLevelExp(m_pre_total_exp,now_level);

                PlayExpEffect();
            }

            m_ui_container["basic_info_root"]["knight_name_level_desc"].text = DocmData.GetEscLabel(14,now_level.ToString());

            // At max level the bar is shown full with a fixed label and the window closes itself
            // by broadcast.
            if (now_level < KnightModel.GetKnightMaxLevel()) {
                m_ui_container["basic_info_root"]["exp_progress_bar"].sliderValue = (float)pgrs_val;
                m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetEscLabel(8,
                          Util.LongValueToCommaString(pgrs_exp_val) + "&" + Util.LongValueToCommaString(next_level_need_exp));
            } else {
                m_ui_container["basic_info_root"]["exp_progress_bar"].sliderValue = 1.0f;
                m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetLabel(20032);
                MsgManager.Broadcast(MsgHelper.Action("KnightExp","action_close"),null);
            }
        }
    }

    void PlayExpEffect() {
        m_ui_container["effect_root"].active = false;
        // Turning it off then on restarts the effect even if it was already active.
        m_ui_container["effect_root"].active = true;
    }

    void SetHeroItem(Hashtable hash_param, bool grow_up) {
        SetBasicInfoRoot(hash_param, grow_up);
    }

    void SetBasicInfoRoot(Hashtable hash_param, bool grow_up) {
        if (!grow_up) {
            m_ui_container["basic_info_root"]["knight_name_level_desc"].text = DocmData.GetEscLabel(14,
                                                        m_knight_detail.m_level.ToString());

            if (m_knight_detail.m_can_level_up) {
                // Same fraction as the detail view; 250 of 1000 gives 0.25.
                m_ui_container["basic_info_root"]["exp_progress_bar"].sliderValue = (float)((m_knight_detail.m_cur_exp * 1.0) / m_knight_detail.m_level_up_exp);
                m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetEscLabel(8,
                    Util.LongValueToCommaString(m_knight_detail.m_cur_exp) + "&" +
                    Util.LongValueToCommaString(m_knight_detail.m_level_up_exp));

            } else {
                m_ui_container["basic_info_root"]["exp_progress_bar"].sliderValue = 1;
                m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetLabel(20032);
            }
            // Baseline for ProgressGrowUp, so a fresh render shows no growth animation.
            m_pre_total_exp = m_knight_detail.m_total_exp;
        }
    }

    void SetExpItem(Transform trans, int index) {

        Item item = m_knight_item_list[index];

        // Prefixing the item id lets KnightExpCtl recover it from this row's name when a button in
        // it is pressed.
        trans.name = Util.AddParam(item.m_id) + trans.name;

        m_ui_container[trans]["exp_item_icon"].icon                = item.m_icon_name;
        m_ui_container[trans]["exp_item_name_desc"].text           = item.m_name;
        m_ui_container[trans]["exp_item_info_desc"].text           = item.m_desc;
        m_ui_container[trans]["own_num_desc"].text                 = DocmData.GetEscLabel(38,item.m_own.ToString());
        m_ui_container[trans]["need_buy_tab_status"]["price_desc"].text = Util.LongValueToCommaString(item.m_sale_price);

        // Buttons in a new row start grayed when a request of the current type is still pending.
        RestoreGrayColor[] list = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(list);

        // A count of 0 or less shows the need-buy state with its price; any positive count shows
        // the owned state.
        if (item.m_own > 0) {
            SetOwnedItemTabStatus(trans, index);
        } else {
            SetNeedBuyTabStatus(trans, index);
        }
    }

    void SetOwnedItemTabStatus(Transform trans, int index) {
        m_ui_container[trans]["owned_item_tab_status"].active = true;
        m_ui_container[trans]["need_buy_tab_status"].active   = false;
    }

    public void view_use_btn(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    void SetNeedBuyTabStatus(Transform trans, int index) {
        m_ui_container[trans]["owned_item_tab_status"].active = false;
        m_ui_container[trans]["need_buy_tab_status"].active   = true;
    }

    public void view_buy_use_btn_callback(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    void SetGrayBtn(RestoreGrayColor[] grays) {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type)) {
            foreach(RestoreGrayColor gray in grays) {
                gray.SetGray();
            }
        } else {
            foreach(RestoreGrayColor gray in grays) {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// Only a reset whose type matches the current type ungrays every button, including inactive
    /// ones, and shows the button again; the loading object for that type is cleaned either way.
    /// </summary>
    private IEnumerator view_reset_btn(Hashtable map){
        SeqType type = (SeqType)map[KnightWindowParam.TYPE];
        if (m_cur_btn_type == type.m_type ) {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(true);
            foreach(RestoreGrayColor gray in grays) {
                gray.Reset();
            }
            if (null != type.m_btn) {
                m_ui_container[type.m_btn].active = true;
            }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    /// <summary>
    /// Grays every button, then hides the pressed one and puts a loading object at its position
    /// under the same parent.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map) {
        Transform button = (Transform)map[KnightWindowParam.BUTTON];
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>(true);
        foreach(RestoreGrayColor gray in grays) {
                gray.SetGray();
        }

        {
            // Bounds are measured before the button is hidden and are used to size the loading
            // object.
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(button);
            m_ui_container[button].active = false;

            GameObject loading = UiUtil.LoadWeadLoad(m_ui_container[button].parent, button.localPosition, bound);

            NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
            m_load_list.Add(m_cur_btn_type, loading);
        }
    }
}
