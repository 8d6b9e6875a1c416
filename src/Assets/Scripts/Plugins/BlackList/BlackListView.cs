/*
 * Renders the black list window from the table the controller passes in. Opening shows the single
 * page, then one of two inner tabs: a row list when black_list_brief_list has entries, or an
 * empty-state tab when it has none. Rows are pooled through an InstantianObjList. Each row's name
 * carries its uid, so the controller's unblock handler can read it back. A once-per-second poll
 * starts with the page and stops when the page goes inactive or the window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackListView : WindowBaseView
{
    TabGroup m_black_list_window_tab_group = new TabGroup();
    TabGroup m_black_list_tab_group = new TabGroup();

    InstantianObjList m_black_list_panel_inst = new InstantianObjList();

    List<BlackListBrief> m_black_list_brief_list = new List<BlackListBrief>();

    UIPlayTween m_play_tween;

    /// <summary>
    /// These widget names are prepared in view_init so that the tab lookups by these keys resolve.
    /// </summary>
    static string[] needAddWidgetObj = new string[]
        {
           "black_list_page" ,
           "black_list_tab_group" ,
           "have_black_tab_status" ,
           "have_not_black_tab_status",
        };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_black_list_window_tab_group.AddTab(m_ui_container["black_list_page"].transform);
        // The outer tab group holds the single page. This inner group swaps between the populated
        // list and the empty-state status.
        m_black_list_tab_group.AddTab(m_ui_container["black_list_tab_group"]["have_black_tab_status"].transform);
        m_black_list_tab_group.AddTab(m_ui_container["black_list_tab_group"]["have_not_black_tab_status"].transform);

        m_black_list_panel_inst.Init(m_ui_container["black_list_panel"].transform,
                                     m_ui_container["black_list_root"].transform,
                                     null,
                                     0f,
                                     0f,
                                     1,
                                     InstantianObjList.ScrollDirection.Vertical,
                                     false);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        // page_state is fixed at 0, so opening always lands on the black list page.
        switch (page_state)
        {
            case 0:
                //black_list_page
                SetBlackListPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        //停止所有的调用
        CancelInvoke();

        yield break;
    }

    //黑名单
    void SetBlackListPage(Hashtable hash_param)
    {
        // Cancelling first means reopening or unblocking never stacks a second repeating
        // UpdateBlackListPage.
        CancelInvoke("UpdateBlackListPage");

        m_black_list_window_tab_group.SetTab("black_list_page");
        // The controller supplies this list. A count of zero picks the empty-state tab instead of
        // building rows.
        m_black_list_brief_list = (List<BlackListBrief>)hash_param["black_list_brief_list"];
        if (m_black_list_brief_list.Count > 0)
        {
            SetHaveBlackTabStatus(hash_param);
        }
        else
        {
            SetHaveNotBlackTabStatus(hash_param);
        }
        InvokeRepeating("UpdateBlackListPage", 1, 1);
    }

    void UpdateBlackListPage()
    {
        // Each tick only checks whether the page is still active. Once it is hidden, the repeating
        // invoke ends itself.
        if (m_ui_container["black_list_page"].active == false)
        {
            CancelInvoke("UpdateBlackListPage");
            return;
        }
    }

    public void view_execute_back_btn(Hashtable hash_param)
    {

    }

    void SetHaveBlackTabStatus(Hashtable hash_param)
    {
        m_black_list_tab_group.SetTab("have_black_tab_status");

        List<Transform> item_list = new List<Transform>();
        // One pooled row is made per brief, so item_list[i] lines up with
        // m_black_list_brief_list[i] in SetBlackListItem.
        m_black_list_panel_inst.GopInstantiate(m_black_list_brief_list.Count, ref item_list, true, false, null);
        for (int i = 0; i < item_list.Count; i++)
        {
            SetBlackListItem(item_list[i], i);
        }
    }

    void SetBlackListItem(Transform trans, int index)
    {
        BlackListBrief item = m_black_list_brief_list[index];
        // BlackListCtl.action_unblock_btn parses the uid from the unblock button's parent name, so
        // that button must sit directly under this row.
        trans.name = Util.AddParam(item.m_uid) + "black_list_item";
        //头像
        m_ui_container[trans]["player_icon"].icon = item.m_player_icon_name;

        //名字
        m_ui_container[trans]["player_name_desc"].text = item.m_player_name;

        //加入时间
        m_ui_container[trans]["player_time_root"]["desc"].text = Util.SecToYMDHMS(item.m_add_time);

        // Depth is taken from the row index, so each row gets its own value.
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["bg"].transform, index);
    }

    public void view_unblock_btn(Hashtable hash_param)
    {
        // This runs after the controller has re-added the refreshed list. The page is rebuilt, and
        // it switches to the empty tab when the last entry was removed.
        SetBlackListPage(hash_param);
    }

    void SetHaveNotBlackTabStatus(Hashtable hash_param)
    {
        m_black_list_tab_group.SetTab("have_not_black_tab_status");
    }
}
