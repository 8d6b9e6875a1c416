/*
 * Drives the buff window: a list page of buff rows with live countdowns, and a detail page showing
 * one buff's status, timer and either usable items or boost lines. view_init caches UI parts and
 * the list panel's default positions once. view_open lays out the optional ad above the list and
 * then builds the list. Two one-second InvokeRepeating timers tick the list and detail countdowns.
 * Each timer stops itself when its page is hidden or a buff runs out, and broadcasts a Buff action
 * for new data. Using an item grays the window's buttons and swaps the pressed button for a
 * loading object, which is kept in m_load_list until view_reset_btn restores them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 显示Buff相关内容
public class BuffView : WindowBaseView
{
    /// <summary>
    /// Played forward on open and backward on close; when there is none, close just deactivates the
    /// window.
    /// </summary>
    private UIPlayTween m_play_tween = null;
    /// <summary>
    /// Loading object per button type, made by SetBtnGrayRequest while a request is pending and
    /// cleared through NetParamCtlModel.CleanLoadAnim.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

    /// <summary>
    /// Panel and bottom_right positions are captured once in view_init; the ad layout always
    /// offsets from these, so repeated openings don't stack the shifts.
    /// </summary>
    Vector3 m_scroll_view_default_pos = new Vector3();
    Vector3 m_scroll_view_bottom_right_default_pos = new Vector3();

    //buff list页面相关脚本
    TabGroup m_window_page_tab_group = new TabGroup();
    InstantianObjList m_buff_normal_list_obj = new InstantianObjList();

    //buff detail页面相关脚本
    CameraView m_buff_detail_camera_view = new CameraView();
    /// <summary>
    /// Detail-page rows, built from the two templates registered in view_init.
    /// </summary>
    ObjInstantian m_buff_detail_list = new ObjInstantian();

    /// <summary>
    /// NONE after opening and BUFF_DETAIL once a detail page is shown; SetGrayBtn and
    /// view_reset_btn act only on requests of this type.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.NONE;

    AdvDetail m_adv_detail;
    /// <summary>
    /// m_buff_info_list and m_buff_trans_list run in parallel: index i of one belongs to index i of
    /// the other.
    /// </summary>
    List<BuffInfoBrief> m_buff_info_list = null;
    List<Transform> m_buff_trans_list = null;
    /// <summary>
    /// The buff on the detail page, read again each second by UpdateBuffDetailValue.
    /// </summary>
    BuffinfoDetail m_buff_detail;

    /// <summary>
    /// Caches the named UI parts, sets up the page tabs and the row pools, then records the list
    /// panel's unshifted positions for the ad layout.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(
                "buff_list_page", "buff_list_tab", "buff_normal_list_panel", "buff_normal_list_root",
                "split_bg",

                "buff_detail_page", "buff_detail_page_title",
                "top_tab_root", "can_buy_tab", "normal_tab", "active_tab", "manor_tab",
                "buff_items_list_tab", "buff_items_list_panel", "buff_items_list_root"
               );


        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        {
            m_window_page_tab_group.AddTab(m_ui_container["buff_list_page"].transform);
            m_window_page_tab_group.AddTab(m_ui_container["buff_detail_page"].transform);
            m_buff_normal_list_obj.Init(m_ui_container["buff_normal_list_panel"].transform, m_ui_container["buff_normal_list_root"].transform);
            m_buff_detail_camera_view.Init(m_ui_container["buff_items_list_panel"].transform, CameraView.ScrollDirection.Vertical);
            List<ObjInstantian.Item> item_list = new List<ObjInstantian.Item>();
            // Index 0 is a 210-high item row and index 1 a 60-high boost row; SetBuffDetail picks
            // one by passing 0 or 1.
            item_list.Add(new ObjInstantian.Item() { m_name = "buff_items_list_item", m_height = 210, m_line_num = 1 });
            item_list.Add(new ObjInstantian.Item() { m_name = "boost_list_item", m_height = 60, m_line_num = 1 });
            m_buff_detail_list.Init(m_ui_container["buff_items_list_panel"]["buff_items_list_root"].transform, item_list);
        }
        // Read before any ad has shifted the panel; SetHasAdvStatus and SetNoAdvStatus both
        // compute from these.
        m_scroll_view_default_pos = m_ui_container["buff_normal_list_panel"].transform.localPosition;
        m_scroll_view_bottom_right_default_pos = m_ui_container["buff_normal_list_panel"]["bottom_right"].transform.localPosition;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        // Clears the button type left from an earlier opening, so older detail-page requests
        // aren't matched.
        m_cur_btn_type = BUTTON_TYPE.NONE;
        string user_name = UserData.GetUserName();
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }

        // Ad layout comes first, since it moves the list panel that SetBuffNormalList then fills.
        DealWithAD(map);
        SetBuffNormalList(map);

        yield break;
    }

    /// <summary>
    /// With "refresh_adv" missing or true, takes a new adv_detail from the map and broadcasts it;
    /// with false, reuses the ad kept from the last opening.
    /// </summary>
    private void DealWithAD(Hashtable map)
    {
        bool need_refresh_adv = true;
        if (map.ContainsKey("refresh_adv"))
        {
            need_refresh_adv = (bool)map["refresh_adv"];
        }

        if (need_refresh_adv)
        {
            m_adv_detail = (AdvDetail)map["adv_detail"];
        }

		// An id other than AdvModel.INVALID_ID means there is an ad to show; otherwise the list
		// returns to its default place.
		if (m_adv_detail.m_id != AdvModel.INVALID_ID)
        {
            SetHasAdvStatus();
        }
        else
        {
            SetNoAdvStatus();
        }

        //由于需要每次重新初始化广告内容的位置，所以这里需要设置广告内容的位置
        if (need_refresh_adv)
        {
            Hashtable adv_content_info = new Hashtable();
            adv_content_info.Add("adv_detail", m_adv_detail);
            adv_content_info.Add("cur_plugin", "Buff");
            MsgManager.Broadcast(MsgHelper.Action("Buff", "action_set_adv_info"), adv_content_info);
        }
    }

    /// <summary>
    /// Keeps the shown ad child when its name's first param equals the ad type; otherwise replaces
    /// it and pushes the list panel down by the new ad's height.
    /// </summary>
    private void SetHasAdvStatus()
    {
        m_ui_container["adv_info_content_root"].active = true;

        string prefab_name = string.Empty;
        if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
        {
            Transform child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
            // The child's name carries params, and the first is compared with the ad type as a
            // string, e.g. "3" for type 3.
            List<string> param_list = Util.GetParamList(child.name);
            if (param_list.Count > 0)
            {
                prefab_name = param_list[0];
            }
        }

        if (prefab_name == m_adv_detail.m_type.ToString())
        {
            // The same ad is already shown, so the layout from the earlier call stays as it is.
            return;
        }

        if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
        {
            Transform cur_child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
            cur_child.gameObject.SetActive(false);
            // Destroyed immediately so the bounds measured below cover only the new ad.
            GameObject.DestroyImmediate(cur_child.gameObject);
        }

        GameObject adv_item_prefab = AdvUtil.GetAdItemObject(m_adv_detail.m_type, m_trans.gameObject.layer, m_ui_container["adv_info_content_root"].transform);
        // No ad object was made: the call logs and leaves the panel where it was.
        if (null == adv_item_prefab)
        {
            Debug.Log("Can't find " + AdvUtil.adv_item_name + "_" + m_adv_detail.m_type + "prefab!");
            return;
        }

        m_ui_container["adv_info_content_root"].active = true;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["adv_info_content_root"].transform);
        // Height of the whole ad root, which now holds just the new ad.
        float item_height = bounds.size.y;
        adv_item_prefab.transform.localPosition = new Vector3(0.0f, -item_height * 0.5f, 0.0f);

        Vector3 scroll_view_pos = m_ui_container["buff_normal_list_panel"].transform.localPosition;
        // E.g. a default y of 0 and an ad 120 high put the panel at y -120; it is reckoned from
        // the saved default, so repeated calls don't accumulate.
        scroll_view_pos.y = m_scroll_view_default_pos.y - item_height;
        m_ui_container["buff_normal_list_panel"].transform.localPosition = scroll_view_pos;

        // bottom_right rises by the same 120 in the panel's space, so the list's lower edge stays
        // put while its top drops below the ad.
        m_ui_container["buff_normal_list_panel"]["bottom_right"].transform.localPosition = m_scroll_view_bottom_right_default_pos + new Vector3(0.0f, item_height, 0.0f);
    }

    /// <summary>
    /// Undoes SetHasAdvStatus: the panel and bottom_right go back to their saved positions and any
    /// ad child is destroyed, while the root itself stays active.
    /// </summary>
    private void SetNoAdvStatus()
    {
        Bounds adv_content_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["adv_info_content_root"].transform);
        float adv_content_height = adv_content_bounds.size.y;

        Vector3 scroll_view_pos = m_ui_container["buff_normal_list_panel"].transform.localPosition;
        scroll_view_pos.y = m_scroll_view_default_pos.y;
        m_ui_container["buff_normal_list_panel"].transform.localPosition = scroll_view_pos;

        m_ui_container["buff_normal_list_panel"]["bottom_right"].transform.localPosition = m_scroll_view_bottom_right_default_pos;
		if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
		{
			Transform cur_child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
			cur_child.gameObject.SetActive(false);
			GameObject.DestroyImmediate(cur_child.gameObject);
		}
    }

    /// <summary>
    /// With a tween the window is not deactivated here; only without one is it hidden directly.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            Util.SetActive(m_trans, false);
        }

        yield break;
    }


    /// <summary>
    /// Rebuilds the list from new data; "re_pos" defaults to true when absent and is handed to the
    /// row pool.
    /// </summary>
    void view_refresh_buff_list(Hashtable hash_param)
    {
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        SetBuffNormalList(hash_param, re_pos);
    }

    /// <summary>
    /// Shows the detail page from the map's "buff_detail", setting BUFF_DETAIL first so SetGrayBtn
    /// checks requests of that type.
    /// </summary>
    void view__d__d__d_buff_normal_list_item(Hashtable hash_param)
    {
        m_cur_btn_type = BUTTON_TYPE.BUFF_DETAIL;
        SetBuffDetail(hash_param);
    }

    void view_refresh_buff_detail(Hashtable hash_param)
    {
        m_cur_btn_type = BUTTON_TYPE.BUFF_DETAIL;
        SetBuffDetail(hash_param);
    }

    /// <summary>
    /// Switches to the list page and fills one pooled row per BuffInfoBrief in "buff_brief_list";
    /// an empty list shows no rows but still starts the timer.
    /// </summary>
    void SetBuffNormalList(Hashtable hash_param, bool re_pos = true)
    {
        m_window_page_tab_group.SetTab(m_ui_container["buff_list_page"].transform);

        m_buff_info_list = (List<BuffInfoBrief>)hash_param["buff_brief_list"];
        m_buff_trans_list = new List<Transform>();
        m_buff_normal_list_obj.GopInstantiate(m_buff_info_list.Count, ref m_buff_trans_list, re_pos);
        for (int i = 0; i < m_buff_info_list.Count; i++)
        {
            SetBuffNormalListItemValue(m_buff_trans_list[i], m_buff_info_list[i]);
            UiUtil.SetShadowItemDepth(m_ui_container[m_buff_trans_list[i]]["bg"].transform, i);
        }
        // Cancelled first because InvokeRepeating adds a new schedule on every call; without this,
        // a rebuild would tick the countdown several times a second.
        CancelInvoke("UpdateBuffNormalListValue");
        InvokeRepeating("UpdateBuffNormalListValue", 1.0f, 1.0f);
        
    }

    void SetBuffNormalListItemValue(Transform trans, BuffInfoBrief cur_brief)
    {
        // The row name holds the id, brief type and title sid as params before the base name, the
        // same param form GetParamList reads in this class.
        trans.name = Util.AddParam(cur_brief.m_id) + Util.AddParam(cur_brief.m_brief_type) + Util.AddParam(cur_brief.m_title_sid) + "buff_normal_list_item";
		UITransform cur_item_trans = m_ui_container[trans];

        cur_item_trans["buff_icon"].icon = cur_brief.m_icon_name;
        cur_item_trans["name_desc"].text = cur_brief.m_name;
        // Outside release builds the id is put before the name, e.g. an id of 12 gives "12:" and
        // then the name.
        if (!Const.IS_RELEASE)
        {
            cur_item_trans["name_desc"].text = cur_brief.m_id + ":" + cur_brief.m_name;
        }
        // TOP_NAME_BUFF rows show the title description and all other types show m_desc;
        // SetBuffDetail follows the same rule.
        if (cur_brief.m_brief_type == (uint)SBuffBriefType.TOP_NAME_BUFF)
        {
            cur_item_trans["info_desc"].text = cur_brief.m_title_buff_desc;
        }
        else
        {
            cur_item_trans["info_desc"].text = cur_brief.m_desc;
        }
        // The countdown shows only while the bonus is on and its end is still ahead; an ended or
        // inactive buff shows the normal status.
        if (cur_brief.m_in_bonus && (cur_brief.m_end_time - TimerManager.GameTime()) > 0)
        {
            cur_item_trans["active_status"].active = true;
            cur_item_trans["normal_status"].active = false;

            long time_remaining = cur_brief.m_end_time - TimerManager.GameTime();
            // The fill grows as time passes: a total of 3600 s with 900 s left gives 1 - 0.25 =
            // 0.75.
            cur_item_trans["active_status"]["progress_bar"].sliderValue = 1 - (float)time_remaining / cur_brief.m_time_total;
            cur_item_trans["active_status"]["progress_bar"].text = Util.SecToDHMS(time_remaining);
        }
        else
        {
            cur_item_trans["active_status"].active = false;
            cur_item_trans["normal_status"].active = true;
        }

        // Only buffs with m_show_detail get a clickable row and an arrow.
        if (cur_brief.m_show_detail)
        {
            m_ui_container[trans].clickable = true;
            m_ui_container[trans]["arrow_sp"].active = true;
        }
        else
        {
            m_ui_container[trans].clickable = false;
            m_ui_container[trans]["arrow_sp"].active = false;
        }
    }

    /// <summary>
    /// Runs each second from SetBuffNormalList's InvokeRepeating; it stops itself when the list
    /// page is hidden, so it never ticks under the detail page.
    /// </summary>
    void UpdateBuffNormalListValue()
    {
        if (!m_ui_container["buff_list_page"].active)
        {
            CancelInvoke("UpdateBuffNormalListValue");
            return;
        }
        for (int i = 0, count = m_buff_info_list.Count; i < count; i++)
        {
            BuffInfoBrief cur_brief = m_buff_info_list[i];
            if (cur_brief.m_in_bonus)
            {
                UITransform cur_item_trans = m_ui_container[m_buff_trans_list[i]];
                BuffInfoBrief cur_buff_brief = m_buff_info_list[i];
                long time_remaining = cur_buff_brief.m_end_time - TimerManager.GameTime();
                // 0 s left is still displayed; the first negative value ends the countdown.
                if (time_remaining >= 0)
                {
                    cur_item_trans["progress_bar"].text = Util.SecToDHMS(time_remaining);
                    cur_item_trans["progress_bar"].sliderValue = 1 - (float)time_remaining / m_buff_info_list[i].m_time_total;
                }
                else
                {
                    // One expired buff is enough: the timer stops, action_refresh_buff_list is
                    // broadcast, and the remaining rows are left unchecked.
                    CancelInvoke("UpdateBuffNormalListValue");
                    MsgManager.Broadcast(MsgHelper.Action("Buff", "action_refresh_buff_list"), new Hashtable());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills the detail page from "buff_detail": header, status tab, effect line, countdown and a
    /// list of either items or boosts.
    /// </summary>
    void SetBuffDetail(Hashtable hash_param)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        m_buff_detail = (BuffinfoDetail)hash_param["buff_detail"];
        // With a null name the window is closed and the page is left unchanged.
        if (m_buff_detail.m_brief.m_name == null)
        {
            MsgManager.Broadcast(MsgHelper.Action("Buff", "action_close"), new Hashtable());
            return;
        }
        m_window_page_tab_group.SetTab(m_ui_container["buff_detail_page"].transform);
        m_ui_container["buff_detail_page_title"].text = m_buff_detail.m_brief.m_name;
        m_ui_container["top_tab_root"]["title_lb"].text = m_buff_detail.m_brief.m_name;
        m_ui_container["top_tab_root"]["icon"].icon = m_buff_detail.m_brief.m_icon_name;
        if (m_buff_detail.m_brief.m_brief_type == (uint)SBuffBriefType.TOP_NAME_BUFF)
        {
            m_ui_container["top_tab_root"]["info_desc"].text = m_buff_detail.m_brief.m_title_buff_desc;
        }
        else
        {
            m_ui_container["top_tab_root"]["info_desc"].text = m_buff_detail.m_brief.m_desc;
        }
        // The alliance display wins over the brief type; TOP_NAME_BUFF and ACTIVITY_SUPPORT share
        // the manor status, IDOL has its own, and the rest use normal.
        if (m_buff_detail.m_is_show_alliance)
        {
            m_ui_container["top_tab_root"]["alliance_buy_status"].SetTab();
        }
        else if (m_buff_detail.m_brief.m_brief_type == (uint)SBuffBriefType.TOP_NAME_BUFF ||
                    m_buff_detail.m_brief.m_brief_type == (uint)SBuffBriefType.ACTIVITY_SUPPORT)
        {
            m_ui_container["top_tab_root"]["manor_status"].SetTab();
        }
        else if (m_buff_detail.m_brief.m_brief_type == (uint)SBuffBriefType.IDOL)
        {
            m_ui_container["top_tab_root"]["idol_status"].SetTab();
        }
        else
        {
            m_ui_container["top_tab_root"]["normal_status"].SetTab();
        }

        // Cleared before any branch, so moving between buffs never leaves two detail timers
        // running.
        CancelInvoke("UpdateBuffDetailValue");
        if (m_buff_detail.m_brief.m_in_bonus)
        {
            CancelInvoke("UpdateBuffDetailValue");
            // The effect line is shown only for NORMAL buffs other than the two ids listed here.
            if (m_buff_detail.m_brief.m_brief_type != (uint)SBuffBriefType.NORMAL
                || m_buff_detail.m_brief.m_id == 45 || m_buff_detail.m_brief.m_id == 207)
            {
                m_ui_container["top_tab_root"]["effect_desc"].active = false;
            }
            else
            {
                m_ui_container["top_tab_root"]["effect_desc"].active = true;
                int buff_num = m_buff_detail.m_brief.m_bonus;
                // bound_type picks the label: 0 passes the name and bonus joined by "&", e.g.
                // "name&20"; 1 passes bonus/100 by integer division, so 2550 gives 25; 2 formats
                // the bonus as seconds. Any other value leaves the line's earlier text.
                if (m_buff_detail.m_brief.m_bound_type == 0)
                {
                    m_ui_container["top_tab_root"]["effect_desc"].text = DocmData.GetEscLabel(13010, (m_buff_detail.m_brief.m_name + "&" + buff_num));
                }
                else if (m_buff_detail.m_brief.m_bound_type == 1)
                {
                    m_ui_container["top_tab_root"]["effect_desc"].text = DocmData.GetEscLabel(13003, (buff_num / 100).ToString());
                }
                else if (m_buff_detail.m_brief.m_bound_type == 2)
                {
                    m_ui_container["top_tab_root"]["effect_desc"].text = DocmData.GetEscLabel(13011, Util.SecToString(buff_num));
                }
            }

            // Starts the per-second countdown; the lines below draw the bar now instead of a
            // second later.
            InvokeRepeating("UpdateBuffDetailValue", 1.0f, 1.0f);
            m_ui_container["top_tab_root"]["active_progress_bar"].active = true;
            long time_remaining = m_buff_detail.m_brief.m_end_time - TimerManager.GameTime();
            m_ui_container["top_tab_root"]["active_progress_bar"].sliderValue = 1 - (float)time_remaining / m_buff_detail.m_brief.m_time_total;
            m_ui_container["top_tab_root"]["active_progress_bar"].text = Util.SecToDHMS(time_remaining);
        }
        else
        {
            m_ui_container["top_tab_root"]["active_progress_bar"].active = false;
            m_ui_container["top_tab_root"]["effect_desc"].active = false;
        }

        List<Transform> list_trans = new List<Transform>();
        // Items win: boost lines appear only when the buff has no items, and the 0 or 1 picks the
        // matching row template set in view_init.
        if (m_buff_detail.m_item_list.Count > 0)
        {
            m_buff_detail_list.GopInstantiate(m_buff_detail.m_item_list.Count, ref list_trans, 0);
            m_ui_container["split_bg"]["split_desc"].text = DocmData.GetLabel(13017);
            for (int i = 0, count = m_buff_detail.m_item_list.Count; i < count; i++)
            {
                SetBuffDetailItemsValue(list_trans[i], i);
            }
        }
        else
        {
            m_buff_detail_list.GopInstantiate(m_buff_detail.m_buff_list.Count, ref list_trans, 1);
            m_ui_container["split_bg"]["split_desc"].text = DocmData.GetLabel(13018);
            for (int i = 0, count = m_buff_detail.m_buff_list.Count; i < count; i++)
            {
                SetBuffRewardItemsValue(list_trans[i], i);
            }
        }
        m_buff_detail_camera_view.UpdateView(true, false);
    }

    /// <summary>
    /// Item row named with the item id as a param; it shows the owned count when any is held, e.g.
    /// 1200 reads "1,200", and otherwise the current price.
    /// </summary>
    void SetBuffDetailItemsValue(Transform trans, int index)
    {
        Item cur_item = m_buff_detail.m_item_list[index];
        UITransform cur_item_trans = m_ui_container[trans];
        cur_item_trans.transform.name = Util.AddParam(cur_item.m_id) + "buff_items_list_item";
        cur_item_trans["icon"].icon = cur_item.m_icon_name;
        cur_item_trans["name_desc"].text = cur_item.m_name;
        cur_item_trans["info_desc"].text = cur_item.m_desc;
        if (cur_item.m_own > 0)
        {
            cur_item_trans["can_use_status"].active = true;
            cur_item_trans["buy_use_status"].active = false;
            cur_item_trans["can_use_status"]["own_num_desc"].text = DocmData.GetEscLabel(13005, Util.LongValueToCommaString(cur_item.m_own));
        }
        else
        {
            cur_item_trans["can_use_status"].active = false;
            cur_item_trans["buy_use_status"].active = true;
            cur_item_trans["buy_use_status"]["gem_num_desc"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(cur_item.m_id));
        }
        // Rows drawn while a request of m_cur_btn_type is pending come out gray too.
        RestoreGrayColor[] restore_gray_color_scripts = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(restore_gray_color_scripts);
    }

    /// <summary>
    /// Boost row for one entry of m_buff_list; its amount text comes from
    /// DataUtil.GetBuffRewardNum.
    /// </summary>
    void SetBuffRewardItemsValue(Transform trans, int index)
    {
        BuffReward cur_reward = m_buff_detail.m_buff_list[index];
	    UITransform cur_item_trans = m_ui_container[trans];
        cur_item_trans["boost_icon"].icon = cur_reward.m_icon_name;
        cur_item_trans["boost_name_desc"].text = cur_reward.m_name;
        cur_item_trans["boost_add_desc"].text = DataUtil.GetBuffRewardNum(cur_reward);
        RestoreGrayColor[] restore_gray_color_scripts = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(restore_gray_color_scripts);
    }

    /// <summary>
    /// Ticks the detail countdown each second; it stops itself if the detail page is hidden or the
    /// buff is no longer in bonus.
    /// </summary>
    void UpdateBuffDetailValue()
    {
        if (!m_ui_container["buff_detail_page"].active || !m_buff_detail.m_brief.m_in_bonus)
        {
            CancelInvoke("UpdateBuffDetailValue");
            return;
        }

        long time_remaining = m_buff_detail.m_brief.m_end_time - TimerManager.GameTime();
        if (time_remaining >= 0)
        {
            m_ui_container["top_tab_root"]["active_progress_bar"].sliderValue = 1 - (float)time_remaining / m_buff_detail.m_brief.m_time_total;
            m_ui_container["top_tab_root"]["active_progress_bar"].text = Util.SecToDHMS(time_remaining);
        }
        else
        {
            CancelInvoke("UpdateBuffDetailValue");
            // On expiry, NORMAL buffs ask for new detail, while other types leave the page through
            // the back button action.
            if (m_buff_detail.m_brief.m_brief_type == (uint)SBuffBriefType.NORMAL)
            {
                MsgManager.Broadcast(MsgHelper.Action("Buff", "action_refresh_buff_detail"), new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("Buff", "action_buff_detail_page_back_btn"), new Hashtable());
            }
        }
    }

    /// <summary>
    /// All three use paths gray the window the same way.
    /// </summary>
    void view_item_use_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_confirm_use(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_item_buy_use_btn_callback(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// Grays or restores the given scripts depending on whether NetParamCtlModel still waits on a
    /// request of m_cur_btn_type.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
        }
    }

    //换页时不把恢复颜色执行而加载状态,所以这里判断一下,换页了就不要变回了;
    //换页后这个对象可以回收,但界面不该再显示这个对象的复原操作
    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        // Only a request of the current button type restores the colors and the hidden button.
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }

            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }
        }

        // The cleanup for type.m_type runs whether or not the type matched.
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    /// <summary>
    /// Marks a pending request: grays every RestoreGrayColor in the window, not just the pressed
    /// row, and puts a loading object where the button was.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map)
    {
        Transform btn_trans = (Transform)map["button"];
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays)
        {
            gray.SetGray();
        }
        // Measured while the button is still shown, so the loading object gets its size and place.
        Bounds gameObjectBounds = NGUIMath.CalculateRelativeWidgetBounds(btn_trans);
        m_ui_container[btn_trans].active = false;
        GameObject load_obj = UiUtil.LoadWeadLoad(m_ui_container[btn_trans].parent, btn_trans.localPosition, gameObjectBounds);
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        // Dictionary.Add throws if m_cur_btn_type is still a key, so any earlier entry must be
        // gone by this point.
        m_load_list.Add(m_cur_btn_type, load_obj);
    }

}
