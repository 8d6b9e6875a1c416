/*
 * Shows the push settings window. view_init prepares the widgets and sets up two tab groups and a
 * dynamic scroll list, with SetNotificationListItem as the callback that fills each item.
 * SetNotificationSetPage stores the brief list from the controller and asks the scroll list for
 * one "notification_list_item" per brief. The scroll list then calls back with each item's index
 * into m_nb_list. Each filled item shows its name and description, highlights the button that
 * matches its status, and is renamed with its type, which the controller parses when a button is
 * pressed. The view's button handlers are empty because the controller does the work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationSetView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private TabGroup m_notification_set_tab_group = new TabGroup();
    private DynamicScrollObjList m_notification_list_panel_inst = new DynamicScrollObjList();
    /// <summary>
    /// Switches between the filled list and the "non_notification_status" widget.
    /// SetNotificationSetPage always selects the list.
    /// </summary>
    private TabGroup m_push_tab_group = new TabGroup();
    private List<NotificationBrief> m_nb_list = new List<NotificationBrief>();

    /// <summary>
    /// Widget names handed to Prepare before any lookups by name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "notification_set_page",
        "notification_list_panel",
        "non_notification_status",
        "size_bound_widget"
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween animates the whole window object.
        m_play_tween.tweenTarget = m_trans.gameObject;

        // init tabs
        m_notification_set_tab_group.AddTab(m_ui_container["notification_set_page"].transform);

        // init scroll lists
        m_notification_list_panel_inst.Init(m_ui_container["notification_list_panel"].transform, 
            m_ui_container["notification_list_root"].transform, SetNotificationListItem);

        // init radio select group
        m_push_tab_group.AddTab(m_ui_container["notification_set_page"]["notification_list_panel"].transform);
        m_push_tab_group.AddTab(m_ui_container["notification_set_page"]["non_notification_status"].transform);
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
                SetNotificationSetPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider box_collider = UiUtil.SetClickable(transform, false);
        if (box_collider != null)
        {
            box_collider.enabled = true;
        }
        if (m_play_tween != null)
        {
            // Without a tween, the window is hidden directly.
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        CancelInvoke();
        yield break;
    }

    #region NotificationSetPage handle response event

    public void view_notification_set_page(Hashtable hash_param)
    {
        SetNotificationSetPage(hash_param);
    }

    private void SetNotificationSetPage(Hashtable hash_param)
    {
        // Stops any pending UpdateNotificationSetPage invoke before the page is rebuilt.
        CancelInvoke("UpdateNotificationSetPage");
        m_notification_set_tab_group.SetTab("notification_set_page");
        m_ui_container["window_top_root"]["title_desc"].text = DocmData.GetLabel(63015);
        m_push_tab_group.SetTab(m_ui_container["notification_list_panel"].transform);

        // Must be assigned before SetItemListByMaxIdx, because the fill callback indexes this
        // list.
        m_nb_list = (List<NotificationBrief>)hash_param["nb_list"];
        List<string> temp_list = new List<string>();
        // Builds one template name per brief, so three briefs give three "notification_list_item"
        // entries.
        for (int i = 0; i < m_nb_list.Count; i++)
        {
            temp_list.Add("notification_list_item");
        }

        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        m_notification_list_panel_inst.SetItemListByMaxIdx(temp_list, re_pos);
    }

    private void UpdateNotificationSetPage()
    {
        // Stops its own repeating invoke once the page is hidden.
        if (!m_ui_container["notification_set_page"].active)
        {
            CancelInvoke("UpdateNotificationSetPage");
            return;
        }
    }

    public void view_back_btn(Hashtable hash_param)
    {
        //this function is on ctl
    }

    private void SetNotificationListItem(Transform trans, int index)
    {
        // Only transforms whose name is exactly the template name are filled.
        if (trans.name == "notification_list_item")
        {
            NotificationBrief nb = m_nb_list[index];
            // Puts the type into the name so the controller's button handlers can parse it back.
            m_ui_container[trans].transform.name = Util.AddParam(nb.m_type) + "notification_list_item";

            m_ui_container[trans]["name_desc"].text = nb.m_name;
            m_ui_container[trans]["info_desc"].text = nb.m_desc;

            // 0 selects close, 1 selects text and 2 selects sound with text. Any other status
            // leaves all three buttons unselected.
            bool is_close = nb.m_status == 0;
            bool is_open_text = nb.m_status == 1;
            bool is_open_sound_text = nb.m_status == 2;
            
            // update status button
            m_ui_container[trans]["close_btn"]["tab_selected_bg"].active = is_close;
            m_ui_container[trans]["close_btn"]["tab_unselect_bg"].active = !is_close;

            m_ui_container[trans]["open_text_btn"]["tab_selected_bg"].active = is_open_text;
            m_ui_container[trans]["open_text_btn"]["tab_unselect_bg"].active = !is_open_text;

            m_ui_container[trans]["open_sound_text_btn"]["tab_selected_bg"].active = is_open_sound_text;
            m_ui_container[trans]["open_sound_text_btn"]["tab_unselect_bg"].active = !is_open_sound_text;

            // Runs after the texts are set, so the placement uses the new description.
            UiUtil.SetWidgetUpDown(m_ui_container[trans]["info_desc"].transform, m_ui_container[trans]["switch_status_root"].transform, 6, true);
            UiUtil.SetBackgroundHeight(m_ui_container[trans]["info_root"].transform, m_ui_container[trans]["item_bg"].transform, 28, 5);
            m_ui_container[trans]["item_bg"].transform.localPosition = new Vector3(0, 80f, 0);
        }
    }
    #endregion
    #region Button Event Response Ex
    /// <summary>
    /// These handlers are empty because NotificationSetCtl sends the requests and triggers the
    /// refresh.
    /// </summary>
    public void view_close_btn(Hashtable hash_param) { }
    public void view_open_text_btn(Hashtable hash_param) { }
    public void view_open_sound_text_btn(Hashtable hash_param) { }
    #endregion
    #region animation or drag end event

    private void SliderDragCallBack() { }

    #endregion
}
