/*
 * Draws the knight selection popup: a pooled list of unassigned knights with level, exp bar and a
 * checkbox, plus a change button with a usable state and an unusable state. m_open_knight_id keeps
 * the id passed at open, and the change button is unusable while the selection equals it. The
 * selection starts at that id and follows checkbox clicks. SetPopWindowPage builds the page on
 * open and again after an upgrade. A once-per-second timer stops itself when the page is no longer
 * active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightSelectView : WindowBaseView {
    // ui引用
    private UIPlayTween m_play_tween;

    private TabGroup m_knight_select_window_tab_group = new TabGroup();
    private InstantianObjList m_items_list_panel_inst = new InstantianObjList();

    // logic变量引用
    private int m_open_knight_id; // 页面打开传入的knight_id不能改动
    private int m_cur_select_id; // 当前选择的knight_id

    private List<KnightDetail> m_unassign_list = new List<KnightDetail>();

    private TabGroup m_change_knight_tab_group = new TabGroup();

    /// <summary>
    /// These widget names are prepared at init so the lookups below can find them.
    /// </summary>
    private readonly static string[] needAddWidgetObj = new string[] {"pop_window_page",
        "change_knight_tab_group", "change_tab_status", "can_not_change_tab_status", "knight_exp_tab_group", 
        "knight_exp_tab_status", "max_level_tab_status", "knight_exp_progress_bar"};

    public override void view_init (Hashtable hash_param) {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween plays on the window root, so opening and closing animate the whole popup.
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_knight_select_window_tab_group.AddTab(m_ui_container["pop_window_page"].transform);

        m_items_list_panel_inst.Init(m_ui_container["items_list_panel"].transform, m_ui_container["items_list_root"].transform, null, 0f, 0f, 1);

        m_change_knight_tab_group.AddTab(m_ui_container["change_knight_tab_group"]["change_tab_status"].transform);
        m_change_knight_tab_group.AddTab(m_ui_container["change_knight_tab_group"]["can_not_change_tab_status"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param) {
        // 允许点击
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;        
        m_play_tween.Play(true);

        // This is cast without a check, so the opener must pass select_knight_id.
        m_open_knight_id = (int)hash_param["select_knight_id"];
        // -1 makes SetPopWindowPage start the selection at the opening knight.
        m_cur_select_id = -1;

        // page_state is always 0, so only the selection page is ever built.
        int page_state = 0;
        switch (page_state) {
            case 0: // 武将切换弹窗界面
                SetPopWindowPage(hash_param);
                break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param) {
        // 避免同時open太快引發的bug
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) max_box_collider.enabled = true;
        
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }

        CancelInvoke();

        yield break;
    }

    // ------------------------ 武将选择弹窗

    private void SetPopWindowPage(Hashtable hash_param) {
        // 计时器刷新武将士气
        CancelInvoke("UpdatePopWindowPage");

        // The earlier timer is cancelled first so that rebuilding, such as after an upgrade, never
        // stacks a second InvokeRepeating.
        m_knight_select_window_tab_group.SetTab("pop_window_page");
        // The selection is reset only when it is -1, so a rebuild after an upgrade keeps the
        // knight the player picked.
        if (m_cur_select_id == -1) {
            // 当前武将在第一个
            m_cur_select_id = m_open_knight_id;
        }

        // 初始化武将选择列表
        m_unassign_list = (List<KnightDetail>)hash_param["unassign_list"];
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos")) {
            re_pos = (bool)hash_param["re_pos"];
        }

        List<Transform> ret_list = new List<Transform>();
        // Items are filled by index from m_unassign_list, so the list must be assigned before this
        // call.
        m_items_list_panel_inst.GopInstantiate(m_unassign_list.Count, ref ret_list, re_pos);
        for (int i = 0; i < ret_list.Count; ++i) {
            SetItemsListItem(ret_list[i], i);
        }

        // 定位在刚刚操作武将的位置上
        if (re_pos) {
            // Scrolls to the selected knight. If that knight is not in the list, it scrolls to the
            // first item.
            m_items_list_panel_inst.PreviewIndex(IndexOfKnight(m_cur_select_id));
        }

        // check_box 状态根据 m_cur_select_id 更新
        SetCheckBoxInfo(m_cur_select_id);

        // Runs after 1 second and then every second until the page is inactive or view_close
        // cancels all invokes.
        InvokeRepeating("UpdatePopWindowPage", 1f, 1f);
    }

    // 输入knight_id返回unassign列表中的第几个武将
    private int IndexOfKnight(int knight_id) {
        // A linear search by id. The fallback of 0 also covers an empty list.
        for (int i = 0; i < m_unassign_list.Count; ++i) {
            if (m_unassign_list[i].m_id == knight_id) {
                return i;
            }
        }

        // 万一没找到返回第一个
        return 0;
    }

    private void UpdatePopWindowPage() {
        // The timer's only work is to stop itself once the page is hidden.
        if (!m_ui_container["pop_window_page"].active) {
            CancelInvoke("UpdatePopWindowPage");
            return;
        }
    }

    // 关闭按钮
    public void view_close_btn (Hashtable hash_param) {

    }

    // item_list的每个预制体配置信息
    private void SetItemsListItem (Transform trans, int index) {
        KnightDetail knight = m_unassign_list[index];
        // The id prefix is what SetCheckBoxInfo and the controller's button actions parse back.
        trans.name = Util.AddParam(knight.m_id) + trans.name;

        m_ui_container[trans]["item_icon"].icon = knight.m_icon_name_small;

        // 设置武将姓名
        m_ui_container[trans]["item_name_desc"].text = knight.m_name;

        // 武将等级
        m_ui_container[trans]["item_level_desc"].text = DocmData.GetEscLabel(6, knight.m_level.ToString());
        
        // 没有达到最高级
        if (knight.m_can_level_up) {
            //武将升级所需经验
            m_ui_container[trans]["knight_exp_tab_status"]["knight_exp_progress_bar"].sliderValue = (float)(knight.m_cur_exp * 1.0 / knight.m_level_up_exp);
            // The label shows current and required exp together, joined with "&" for the label
            // format.
            m_ui_container[trans]["knight_exp_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(knight.m_cur_exp) + "&" + Util.LongValueToCommaString(knight.m_level_up_exp));
            SetKnightExpTabStatus(trans, index);
        }
        else { // 已经满级
            SetMaxLevelTabStatus(trans, index);
        }
    }

    // 点击选择框
    public void view_item_check_box_btn(Hashtable hash_param) {
        int knight_id = (int)hash_param["knight_id"];
        SetCheckBoxInfo(knight_id);
    }

    // 武将升级后刷新界面
    private void view_knight_upgrade_callback(Hashtable hash_param) {
        SetPopWindowPage(hash_param);
    }

    // 更新武将选择列表框状态
    private void SetCheckBoxInfo(int id) {
        // Items whose names carry no parameter are skipped instead of being parsed.
        List<Transform> all_items_list_trans = m_items_list_panel_inst.GetTransfromList();
        for (int i = 0; i < all_items_list_trans.Count; ++i) {
            Transform trans = all_items_list_trans[i];
            List<string> str_list = Util.GetParamList(trans.name);
            if (str_list.Count <= 0) {
                continue;
            }

            int knight_id = int.Parse(str_list[0]);
            if (knight_id == id) {
                m_ui_container[trans]["item_check_box_selected_sp"].active = true;
            }
            else {
                m_ui_container[trans]["item_check_box_selected_sp"].active = false;
            }
        }

        // The view's copy of the selection is updated to match the controller's m_cur_select_id.
        m_cur_select_id = id;

        // Picking the knight the popup opened with disables the change button, and picking any
        // other knight enables it.
        if(id == m_open_knight_id) {
            // 当前不能拜访
            SetCanNotChangeTabStatus();
        }
        else {
            // 当前可以拜访选中的武将
            SetChangeTabStatus();
        }
    }

    // 武将经验条状态
    private void SetKnightExpTabStatus(Transform trans, int index) {
        // Only one of the exp bar and the max-level status is visible at a time.
        m_ui_container[trans]["knight_exp_tab_status"].active = true;
        m_ui_container[trans]["max_level_tab_status"].active = false;
    }

    // 添加经验按钮
    public void view_add_exp_btn(Hashtable hash_param) {

    }

    // 武将已经满级的状态
    private void SetMaxLevelTabStatus(Transform trans, int index) {
        m_ui_container[trans]["knight_exp_tab_status"].active = false;
        m_ui_container[trans]["max_level_tab_status"].active = true;
    }

    // 取消按钮
    public void view_cancel_btn(Hashtable hash_param) {

    }

    // 拜访按钮可以点击状态
    private void SetChangeTabStatus() {
        m_change_knight_tab_group.SetTab("change_tab_status");
    }

    // 拜访按钮
    public void view_change_btn(Hashtable hash_param) {

    }

    // 拜访按钮不能点击状态
    private void SetCanNotChangeTabStatus() {
        m_change_knight_tab_group.SetTab("can_not_change_tab_status");
    }
}
