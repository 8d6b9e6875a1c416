/*
 * Renders a read-only panel for one knight from the KnightDetail in the open parameters: basic
 * info, a status tab, an experience bar and a list of march buffs. view_init must run first,
 * because it registers the named widgets with the container, builds the two tab groups and binds
 * the buff row pool. view_open then plays the show tween and fills the page through
 * SetKnightDetailPage, which stores m_knight_detail before calling the Set* helpers that all read
 * it. While the page is visible a one-second repeating invoke runs and stops itself once the page
 * widget is inactive; view_close also cancels every invoke on this behaviour.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class KnightDetailView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;

    /// <summary>
    /// Knight shown on the page, replaced on every fill; every Set* helper dereferences it, so none
    /// of them may run before SetKnightDetailPage assigns it.
    /// </summary>
    private KnightDetail m_knight_detail;
    private TabGroup m_knight_detail_window_tab_group = new TabGroup();
    /// <summary>
    /// Holds the three status tabs added in view_init; SetTab by name makes one of normal, out or
    /// positioned the visible tab.
    /// </summary>
    private TabGroup m_hero_status_tab_group = new TabGroup();
    /// <summary>
    /// Pool of buff rows, bound to its panel in view_init and sized to the buff list in
    /// SetMarchBuffInfoRoot.
    /// </summary>
    private InstantianObjList m_march_buff_list_panel_inst = new InstantianObjList();

    /// <summary>
    /// Names handed to Prepare so the container can resolve them, including nested lookups such as
    /// hero_status_tab_group then normal_tab_status.
    /// </summary>
    static string[] needAddWidgetObj = {
        "knight_detail_page","exp_progress_bar","hero_status_tab_group","normal_tab_status","out_tab_status","positioned_tab_status"
    };

    public override void view_init(Hashtable hash_param) {
        base.view_init (hash_param);

        // Must run before any container lookup below, since the tab and list setup index these
        // names.
        m_ui_container.Prepare(needAddWidgetObj);

        // Expects a UIPlayTween on this view's own transform; without one GetComponent gives null
        // and the next line throws.
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // init knight_detail_window_tab_group
        m_knight_detail_window_tab_group.AddTab(m_ui_container["knight_detail_page"].transform);

        // init hero_status_tab_group
        m_hero_status_tab_group.AddTab(m_ui_container["hero_status_tab_group"]["normal_tab_status"].transform);
        m_hero_status_tab_group.AddTab(m_ui_container["hero_status_tab_group"]["out_tab_status"].transform);
        m_hero_status_tab_group.AddTab(m_ui_container["hero_status_tab_group"]["positioned_tab_status"].transform);

        // init InstantianObjList
        m_march_buff_list_panel_inst.Init(m_ui_container["march_buff_list_panel"].transform, 
                                    m_ui_container["march_buff_list_root"].transform, null,                        
                                    0, 0, 
                                    1, InstantianObjList.ScrollDirection.Vertical, false);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        // icon_bg_small_paper
        IconCtrl.LoadIcon(m_ui_container["knight_detail_page"]["page_bg"]["paper_bg"].transform, 
                          DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 32),false);

        // page_state is fixed at 0 and the switch puts default on the only case, so
        // SetKnightDetailPage always runs whatever value KNIGHT_DETAIL_PAGE has.
        int page_state = 0;

        switch(page_state) {
            default:
            case (int)KTDetailState.KNIGHT_DETAIL_PAGE:
                SetKnightDetailPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicks on this view are switched off, and the collider SetClickable hands back, when
        // there is one, is enabled again straight after.
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (null != max_box_collider) {
            max_box_collider.enabled = true;
        }

        // With a tween the reverse play handles hiding; only without one is the root hidden at
        // once.
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }

        // With no arguments this stops the repeating UpdateKnightDetailPage as well as any other
        // invoke on this behaviour.
        CancelInvoke();

        yield break;
    }

    void SetKnightDetailPage(Hashtable hash_param) {
        // Cancelling first keeps repeated fills, as from view_knight_upgrade_callback, from
        // stacking several repeating invokes.
        CancelInvoke("UpdateKnightDetailPage");

        m_knight_detail_window_tab_group.SetTab("knight_detail_page");
        // The cast throws if the entry holds another type; a missing entry gives null and the Set*
        // calls below then throw on m_knight_detail.
        m_knight_detail = (KnightDetail)hash_param[KnightWindowParam.KNIGHT_DETAIL];

        // SetBasicInfoRoot also chooses the status tab, so the three calls can run in any order
        // among themselves.
        SetBasicInfoRoot(hash_param);
        SetProgressInfoRoot(hash_param);
        SetMarchBuffInfoRoot(hash_param);

        // First tick after one second, then every second until the page is found inactive.
        InvokeRepeating("UpdateKnightDetailPage", 1.0f, 1.0f);
    }

    /// <summary>
    /// Its only effect is to end its own repetition once knight_detail_page is no longer active.
    /// </summary>
    private void UpdateKnightDetailPage() {
        if (!m_ui_container["knight_detail_page"].active) {
            CancelInvoke("UpdateKnightDetailPage");
            return;
        }
    }

    void SetBasicInfoRoot(Hashtable hash_param) {

        m_ui_container["basic_info_root"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,41);
        m_ui_container["basic_info_root"]["knight_icon"].icon = m_knight_detail.m_icon_name;
        m_ui_container["basic_info_root"]["knight_level"].text = DocmData.GetEscLabel(14,
                                                        m_knight_detail.m_level.ToString());
        m_ui_container["basic_info_root"]["knight_name"].text = m_knight_detail.m_name;

        // Positioned and out both show the status line with different labels and their own tab;
        // any other status hides the line and shows the normal tab.
        if (m_knight_detail.m_status == (int)KT_STATUS.KT_POSITIONED) {
            m_ui_container["basic_info_root"]["item_status_desc"].active = true;
            m_ui_container["basic_info_root"]["item_status_desc"].text = 
                DocmData.GetEscLabel(20028,DocmData.GetLabel(20030));
            SetPositionedTabStatus(hash_param);
        } else if (m_knight_detail.m_status == (int)KT_STATUS.KT_OUT) {
            m_ui_container["basic_info_root"]["item_status_desc"].active = true;
            m_ui_container["basic_info_root"]["item_status_desc"].text = 
                DocmData.GetEscLabel(20028,DocmData.GetLabel(20029));
            SetOutTabStatus(hash_param);
        } else {
            m_ui_container["basic_info_root"]["item_status_desc"].active = false;
            SetNormalTabStatus(hash_param);
        }

    }

    void SetProgressInfoRoot(Hashtable hash_param) {
        if (m_knight_detail.m_can_level_up) {
            // Multiplying by 1.0 forces floating-point division, so 250 of 1000 gives 0.25 instead
            // of 0; a zero m_level_up_exp gives Infinity or NaN rather than an exception.
            m_ui_container["knight_detail_root"]["exp_progress_bar"].sliderValue = (float)((m_knight_detail.m_cur_exp * 1.0) / m_knight_detail.m_level_up_exp);
            m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, 
                Util.LongValueToCommaString(m_knight_detail.m_cur_exp) + "&" +
                Util.LongValueToCommaString(m_knight_detail.m_level_up_exp));

            m_ui_container["upgrade_tab_status"].SetTab();

        } else {
            // A knight that cannot level up gets a full bar and a fixed label instead of the exp
            // numbers.
            m_ui_container["knight_detail_root"]["exp_progress_bar"].sliderValue = 1.0f;
            m_ui_container["exp_progress_bar"]["desc"].text = DocmData.GetLabel(20032);

            m_ui_container["can_not_upgrade_tab_status"].SetTab();
        }
        m_ui_container["exp_progress_bar"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 111);
    }

    void SetNormalTabStatus(Hashtable hash_param) {
        m_hero_status_tab_group.SetTab("normal_tab_status");
    }

    void SetOutTabStatus(Hashtable hash_param) {
        m_hero_status_tab_group.SetTab("out_tab_status");
    }

    void SetPositionedTabStatus(Hashtable hash_param) {
        m_hero_status_tab_group.SetTab("positioned_tab_status");
        // The positioned tab also shows the name KnightModel gives for m_pos_id.
        m_ui_container["positioned_tab_status"]["positioned_desc"].text = KnightModel.GetKnightPosName(m_knight_detail.m_pos_id);
    }

    public void view_knight_upgrade_btn(Hashtable hash_param) {
    }

    void SetMarchBuffInfoRoot(Hashtable hash_param) {
        // One row per buff brief; an empty list creates no rows.
        List<KnightBuffBrief> buff_brief_list = m_knight_detail.m_march_buff_brief;

        List<Transform> list_trans = new List<Transform>();
        
        m_march_buff_list_panel_inst.GopInstantiate(buff_brief_list.Count,
                                                    ref list_trans, true, false, null);

        // Row i is filled from m_march_buff_brief[i], so the loop relies on GopInstantiate
        // returning rows in list order.
        for (int i = 0; i < list_trans.Count; ++i) {
            SetMarchBuffListItem(list_trans[i],i);
        }
    }

    void SetMarchBuffListItem(Transform trans,int index) {
        KnightBuffBrief brief = m_knight_detail.m_march_buff_brief[index];
        DocmBaseData.BuffInfo buff_info;
        buff_info = new DocmBaseData.BuffInfo();
        // When no buff info is found for the id, the raw numeric id is shown as the name.
        if (DocmData.TryBuffInfoById(brief.m_id, ref buff_info)){
            m_ui_container[trans]["buff_name_desc"].text = buff_info.name;
        }
        else {
            m_ui_container[trans]["buff_name_desc"].text = brief.m_id.ToString();
        }

        m_ui_container[trans]["buff_num_desc"].text = DocmData.GetEscLabel(2,brief.m_num.ToString());
    }

    public void view_close_btn(Hashtable hash_param) {

    }


    /// <summary>
    /// Runs the full page fill again, so this hash_param must also carry KNIGHT_DETAIL.
    /// </summary>
    void view_knight_upgrade_callback(Hashtable hash_param) {
        SetKnightDetailPage(hash_param);
    }
}
