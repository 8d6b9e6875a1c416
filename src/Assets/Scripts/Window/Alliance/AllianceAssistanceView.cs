/*
 * Draws the alliance assistance window's two tabs. The requirement tab is a scroll list with a
 * title row followed by one transport row per request; each row's name encodes the parameters the
 * controller's transport handler needs. The request tab shows five input and slider pairs when a
 * new request is allowed. These edit m_resource_dic, in thousands, capped so the five amounts
 * together never exceed m_capacity. Otherwise it shows progress on the player's own request, with
 * a countdown refreshed every second by InvokeRepeating, which asks the controller to refresh when
 * the countdown ends. The send button hands m_resource_dic to the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AllianceAssistanceView : WindowBaseView
{
    /// <summary>
    /// Plays the open and close animation on the window root; view_close falls back to hiding the
    /// root when it is null.
    /// </summary>
    private UIPlayTween m_play_tween;

    private DynamicScrollObjList m_obj_list = new DynamicScrollObjList();
    /// <summary>
    /// Runs parallel to the row names in SetRequirementScrollView: index 0 holds a placeholder for
    /// the title row, so row index i maps to m_data_list[i].
    /// </summary>
    private List<object> m_data_list = new List<object>();
    private ButtonGroup m_alliance_btn_group = new ButtonGroup();

    /// <summary>
    /// The player's own request; an m_id of -1 means there is none, and the send inputs are shown.
    /// </summary>
    private AllianceResourceHelp m_self_help;
    private long m_interval_time;
    private CameraView m_request_scroll_view = new CameraView();
    /// <summary>
    /// Keys 0 to 4 are resource indexes and values are amounts in thousands. It is replaced with a
    /// new all-zero dictionary by ResetResource.
    /// </summary>
    private Dictionary<int, int> m_resource_dic;
    /// <summary>
    /// Stored already divided by 1000 with integer division, so a raw 25500 becomes 25.
    /// </summary>
    private int m_capacity;  // 运送发送条件 的 上限

    private const string c_title_item_name = "title_item";
    private const string c_transport_item_name = "transport_item";

    public AllianceAssistanceView()
    {

    }

    private static string[] needAddWidgetObj = {
		"request_scroll_view","request_page_footer_root", "assistance_page", "slider_bar", "input"
	};

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // Both tab buttons go into one group, so ClickOnObject highlights one tab at a time.
        m_alliance_btn_group.AddButtonInGroup(m_ui_container["requirement_tab_btn"].transform);
        m_alliance_btn_group.AddButtonInGroup(m_ui_container["request_tab_btn"].transform);

        m_request_scroll_view.Init(m_ui_container["request_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        // Every visible row is filled through SetAllItemValue, with the row's transform and its
        // index in the list.
        m_obj_list.Init(
            m_ui_container["requirement_list_panel"].transform, m_ui_container["requirement_list_root"].transform,
            new DynamicScrollObjList.SetItemValueDelegate(SetAllItemValue),
            DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);
    }

    private void preview_open(Hashtable hash_param)
    {
        // Hides both tab pages, then highlights the button for page_state; values other than 0 and
        // 1 leave no tab highlighted.
        m_ui_container["request_page_tab"].active = false;
        m_ui_container["requirement_page_tab"].active = false;
        int page_state = (int)hash_param["page_state"];
        switch (page_state)
        {
            case 0:
                m_alliance_btn_group.ClickOnObject(m_ui_container["requirement_tab_btn"].transform);
                break;
            case 1:
                m_alliance_btn_group.ClickOnObject(m_ui_container["request_tab_btn"].transform);
                break;
            default:
                break;
        }
    }
    //第一次开
    public override IEnumerator view_open(Hashtable hash_param)
    {

        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // Must run before the tab message, because SetRequestScrollView indexes m_resource_dic
        // directly. Reopening the window therefore always discards earlier amounts.
        ResetResource();
        int page_state = (int)hash_param["page_state"];
        switch (page_state)
        {
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_requirement_tab_btn"), null);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_request_tab_btn"), null);
                break;
            default:
                break;
        }
        yield break;
    }

    //关闭窗口前
    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        // Without a tween the root is deactivated at once instead of animated out.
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

    // 点击 需求 按钮
    private void SetRequirementTab(Hashtable hash_param)
    {
        m_alliance_btn_group.ClickOnObject(m_ui_container["requirement_tab_btn"].transform);
        m_ui_container["requirement_page_tab"].SetTab();
        m_ui_container["request_page_footer_root"].active = false;
        SetRequirementScrollView(hash_param);
    }

    // 点击 请求 按钮
    private void SetRequestTab(Hashtable hash_param)
    {
        m_alliance_btn_group.ClickOnObject(m_ui_container["request_tab_btn"].transform);
        m_ui_container["request_page_tab"].SetTab();
        m_ui_container["request_page_footer_root"].active = true;
        SetRequestScrollView(hash_param);
        // Updates the request scroll view after its content has been filled.
        m_request_scroll_view.UpdateView(true, false, true);
    }

    // 点击 发送 按钮
    private void view_send_btn(Hashtable hash_param)
    {
        Hashtable send_ht = new Hashtable();
        // Passes the dictionary itself; the controller reads the five amounts from it and
        // multiplies each by 1000.
        send_ht.Add("res_dic", m_resource_dic);
        MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_send_request"), send_ht);
    }

    //点击需求按钮
    public void view_requirement_tab_btn(Hashtable hash_param)
    {
        SetRequirementTab(hash_param);
    }

    //点击请求按钮
    public void view_request_tab_btn(Hashtable hash_param)
    {
        SetRequestTab(hash_param);
    }

    // === 请求 tab相关 =============================================================================
    private void SetRequestScrollView(Hashtable hash_param)
    {
        m_self_help = (AllianceResourceHelp)hash_param["arh"];
        m_interval_time = (long)hash_param["interval_time"];
        // The casts assume the keys written by the controller's action_request_tab_btn; a missing
        // key would throw here.
        m_capacity = ((int)hash_param["capacity"]) / 1000;  // 上限 以 k 为单位

        bool reset_res = (bool)hash_param["reset_res"];
        if (reset_res)
        {
            // After a successful send, the refresh arrives with reset_res true, so the inputs
            // start from zero again.
            ResetResource();
        }

        UITransform item_root = null;
        m_ui_container["request_scroll_view"]["AllianceAssistance_ikon_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 6);
        // Sending is allowed when there is no own request or the elapsed time is strictly greater
        // than the interval. For example, with m_time 1000, an interval of 3600 and game time
        // 4700, 3700 > 3600 allows sending; at exactly 3600 elapsed it is still the countdown
        // state.
        if (m_self_help.m_id == -1 || TimerManager.GameTime() - m_self_help.m_time > m_interval_time)
        {
            m_ui_container["can_send_status"].SetTab();
            item_root = m_ui_container["can_send_status"];
            int selected_count = 0;
            for (int res_id = 0; res_id < 5; res_id++)
            {
                // Callbacks are detached while values are written in code, so setting the field
                // and slider does not run InputCallBack or SliderCallBack and rewrite
                // m_resource_dic; they are attached again afterwards.
                item_root["resource_item[" + res_id + "]"]["input"].inputCallBack = null;
                item_root["resource_item[" + res_id + "]"]["slider_bar"].sliderCallBack = null;
                item_root["resource_item[" + res_id + "]"]["input"].input.value = m_resource_dic[res_id].ToString();
                float progress = 0f;
                if (m_capacity > 0)
                {
                    // For example, 5 of a capacity of 20 places the slider at 0.25. A zero
                    // capacity leaves it at 0 instead of dividing by zero.
                    progress = (float)m_resource_dic[res_id] / (float)m_capacity;
                }
                item_root["resource_item[" + res_id + "]"]["slider_bar"].sliderValue = progress;
                item_root["resource_item[" + res_id + "]"]["input"].inputCallBack = new EventDelegate.Callback(InputCallBack);
                item_root["resource_item[" + res_id + "]"]["slider_bar"].sliderCallBack = new EventDelegate.Callback(SliderCallBack);
                item_root["resource_item[" + res_id + "]"]["resource_icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, res_id);
                item_root["resource_item[" + res_id + "]"]["resource_icon"].MakePixelPerfect();
                selected_count += m_resource_dic[res_id];
            }
            // With zero capacity, the disabled send button and the hint with error text 10197
            // replace the capacity label.
            if (0 == m_capacity)
            {
                m_ui_container["request_page_footer_root"]["can_not_send_btn"].SetTab();
                item_root["market_hint"].active = true;
                item_root["capacity_desc"].active = false;
                item_root["market_hint"].text = DocmData.GetErrorDesc(10197);
            }
            else
            {
                // Label 28268 receives the selected total in green and the capacity, joined by
                // "&".
                item_root["capacity_desc"].text = UiUtil.InsertColorForString(Color.white, DocmData.GetEscLabel(28268, UiUtil.InsertColorForString(Color.green, Util.LongValueToCommaString(selected_count)) + "&" + Util.LongValueToCommaString(m_capacity)));
                m_ui_container["request_page_footer_root"]["send_btn"].SetTab();
                item_root["market_hint"].active = false;
            }
        }
        else
        {
            // Stops any earlier repeat before the InvokeRepeating below, so countdowns do not run
            // twice after a repeated refresh.
            CancelInvoke("UpdateRefreshTime");
            m_ui_container["can_not_send_request_status"].SetTab();
            item_root = m_ui_container["can_not_send_request_status"];
            for (int i = 0; i < 5; i++)
            {
                // For example, need 10000 and lack 2500 give have 7500, which rounds down to 7,
                // with need_count 10 and a progress of 0.7.
                int have = m_self_help.m_need_resource_list[i] - m_self_help.m_lack_resource_list[i];
                int have_count = Mathf.FloorToInt(have / 1000f);
                int need_count = m_self_help.m_need_resource_list[i] / 1000;
                UITransform cur_item = item_root["resource_item[" + i + "]"];
                cur_item["resource_icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, i);
                cur_item["resource_icon"].MakePixelPerfect();
                if (need_count > 0)
                {
                    cur_item["no_requirement"].active = false;
                    float progress = 0f;
                    if (have_count > 0)
                    {
                        progress = (float)have_count / (float)need_count;
                    }
                    cur_item["cur_resource_desc"].text = DocmData.GetEscLabel(28269, Util.LongValueToCommaString(have_count) + "&" + Util.LongValueToCommaString(need_count));
                    cur_item["slider_bar"].sliderValue = progress;
                }
                else
                {
                    // A resource with need below 1000 rounds to need_count 0 and hides
                    // "has_requiremnt" instead of showing a bar.
                    cur_item["has_requiremnt"].active = false;
                }
            }
            long left_time = m_self_help.m_time + m_interval_time - TimerManager.GameTime();
            string left_time_format = Util.SecToDHMS(left_time);
            item_root["refresh_time_desc"].text = left_time_format;
            UiUtil.SetWidgetLeftRight(m_ui_container["refresh_time_lb"].transform, m_ui_container["refresh_time_desc"].transform, 10, true);
            UiUtil.SetWidgetUpDown(m_ui_container["request1_lb"].transform, m_ui_container["request2_lb"].transform, 10, true);

            // First tick after one second, then once per second, until UpdateRefreshTime cancels
            // it.
            InvokeRepeating("UpdateRefreshTime", 1f, 1f);
            m_ui_container["request_page_footer_root"]["can_not_send_btn"].SetTab();
        }
    }

    /// <summary>
    /// Runs when a resource input changes. The first parameter of the parent's name is the resource
    /// index. The typed amount is read from the "desc" label, its commas are stripped, and it is
    /// clamped to between 0 and the capacity left after the other four amounts. For example, with
    /// capacity 20 and the others totalling 15, typing 8 stores 5. The total label, the slider and
    /// the comma-formatted field are then updated to match.
    /// </summary>
    private void InputCallBack()
    {
        UIInput input_item = UIInput.current;
        UnityEngine.Transform item_root = UIInput.current.transform.parent;
        List<string> str_list = Util.GetParamList(item_root.name);
        int res_id = int.Parse(str_list[0]);

        string str_val = m_ui_container[item_root]["desc"].text; // 实际的值
        str_val = Util.CommaStringToLongValue(str_val).ToString();

        int value = 0;
        if (string.IsNullOrEmpty(str_val))
        {
            str_val = "0";
        }
        int.TryParse(str_val, out value);
        // GetSelectCapacity(res_id) sums every amount except this one, so this is the most this
        // resource may take.
        int res_available = (int)m_capacity - GetSelectCapacity(res_id);
        if (value < 0)
        {
            value = 0;
        }
        else if (value > res_available)
        {
            value = (int)res_available;
        }

        // Removes the old entry first so Add does not throw on a duplicate key.
        if (m_resource_dic.ContainsKey(res_id))
        {
            m_resource_dic.Remove(res_id);
        }
        m_resource_dic.Add(res_id, value);
        m_ui_container["can_send_status"]["capacity_desc"].text = UiUtil.InsertColorForString(Color.white,DocmData.GetEscLabel(28268, 
            UiUtil.InsertColorForString(Color.green,Util.LongValueToCommaString(GetSelectCapacity(-1))) + "&" + Util.LongValueToCommaString(m_capacity)));

        float slider_value = 0f;
        if ( m_capacity > 0)
        {
            slider_value = (float)value / (float)m_capacity;
        }
        m_ui_container[item_root]["slider_bar"].sliderValue = slider_value;
        input_item.value = Util.LongValueToCommaString(value);
    }

    /// <summary>
    /// Runs when a slider moves. Its position is clamped to the share of capacity the other four
    /// amounts leave, then converted to a whole amount. For example, with capacity 20 and others
    /// totalling 15, the maximum is 0.25; dragging to 0.6 snaps back to 0.25 and stores
    /// RoundToInt(20 × 0.25) = 5.
    /// </summary>
    private void SliderCallBack()
    {
        UnityEngine.Transform val = (UIProgressBar.current).transform.parent;
        List<string> str_list = Util.GetParamList(val.name);
        int res_id = int.Parse(str_list[0]);

        int left_cap = (int)(m_capacity - GetSelectCapacity(res_id)); // 左侧值

        float max_progress = 0f;
        if (m_capacity > 0)
        {
            max_progress = (float)left_cap / (float)(m_capacity);
        }
        float cur_progress = m_ui_container[val]["slider_bar"].sliderValue; // 当前值
        cur_progress = Mathf.Min(cur_progress, max_progress);

        // Rounds to the nearest whole thousand, so the slider and the input field always show the
        // same integer amount.
        int res_count = Mathf.RoundToInt(m_capacity * cur_progress);

        if (m_resource_dic.ContainsKey(res_id))
        {
            m_resource_dic.Remove(res_id);
        }
        m_resource_dic.Add(res_id, res_count);
        m_ui_container["can_send_status"]["capacity_desc"].text = UiUtil.InsertColorForString(Color.white, DocmData.GetEscLabel(28268,
            UiUtil.InsertColorForString(Color.green, Util.LongValueToCommaString(GetSelectCapacity(-1))) + "&" + Util.LongValueToCommaString(m_capacity)));
        m_ui_container[val]["slider_bar"].sliderValue = cur_progress;
        m_ui_container[val]["input"].input.value = Util.LongValueToCommaString(res_count);
    }

    /// <summary>
    /// Tick of the countdown started in SetRequestScrollView. It stops itself when the waiting page
    /// is hidden. When no time is left, it asks the controller to refresh, which rebuilds the
    /// request tab from the current state.
    /// </summary>
    private void UpdateRefreshTime()
    {
        if (!m_ui_container["can_not_send_request_status"].active)
        {
            CancelInvoke("UpdateRefreshTime");
        }
        long left_time = m_self_help.m_time + m_interval_time - TimerManager.GameTime();
        if (left_time <= 0)
        {
            CancelInvoke("UpdateRefreshTime");
            MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_refresh_window"), new Hashtable());
        }
        m_ui_container["can_not_send_request_status"]["refresh_time_desc"].text = Util.SecToDHMS(left_time);
    }

    // === 需求 tab相关 =============================================================================

    private void SetRequirementScrollView(Hashtable hash_param)
    {
        // The list is rebuilt on every visit. The placeholder added first is the title row, so
        // request k is row k + 1.
        List<AllianceResourceHelp> arh_list = (List<AllianceResourceHelp>)hash_param["arh_list"];
        if (arh_list.Count > 0)
        {
            m_ui_container["no_require_lb"].active = false;
            m_ui_container["requirement_list_panel"].active = true;
            bool re_pos = (bool)hash_param["re_pos"];
            m_data_list = new List<object>();
            List<string> item_name_list = new List<string>();
            List<Transform> trans_list = new List<Transform>();

            object temp_obj = new object();
            m_data_list.Add(temp_obj);
            item_name_list.Add(c_title_item_name);
            foreach (AllianceResourceHelp arh in arh_list)
            {
                m_data_list.Add(arh);
                item_name_list.Add(c_transport_item_name);
            }
            // re_pos comes from the controller: true for a tab click, false for a refresh.
            m_obj_list.SetItemListByMaxIdx(item_name_list, re_pos, false, null, true);
        }
        else
        {
            m_ui_container["requirement_list_panel"].active = false;
            m_ui_container["no_require_lb"].active = true;
        }
    }

    private void SetAllItemValue(Transform trans, int index)
    {
        // Only transport rows are filled; the title row keeps its prefab content. A renamed row
        // still ends with c_transport_item_name, so it matches when it is reused.
        if (trans.name.Contains(c_transport_item_name))
        {
            SetTransportItem(trans, index);
        }
    }


    private void SetTransportItem(Transform trans, int index)
    {
        AllianceResourceHelp arh = (AllianceResourceHelp)m_data_list[index];
        // Encodes city position, distance and server id ahead of the item name; the controller's
        // action_transport_btn reads them back in that order.
        trans.name = Util.AddParam(arh.m_city_pos) + Util.AddParam(arh.m_distance) + Util.AddParam(arh.m_sid) + c_transport_item_name;
        m_ui_container[trans]["name_desc"].text = arh.m_name;
        // The two buttons are exact opposites: transport is offered only for another player's
        // request on the player's own server.
        m_ui_container[trans]["can_not_transport_btn"].active = UserData.GetUserId() == arh.m_user_id || UserData.GetServerId() != arh.m_sid;
        m_ui_container[trans]["transport_btn"].active = UserData.GetUserId() != arh.m_user_id && UserData.GetServerId() == arh.m_sid;
        if (arh.m_sid == UserData.GetServerId())
        {
            m_ui_container[trans]["distance_desc"].SetTab();
            m_ui_container[trans]["distance_desc"].text = DocmData.GetEscLabel(64, Util.LongValueToCommaString(arh.m_distance));
        }
        else
        {
            m_ui_container[trans]["not_in_same_server"].SetTab();
        }
        for (int i = 0; i < arh.m_lack_resource_list.Count; i++)
        {
            // Rounds up to whole thousands, so a lack of 2500 shows 3, and 0 shows label 109
            // instead of a number.
            int lack_m_count = Mathf.CeilToInt(arh.m_lack_resource_list[i] / 1000f);
            string lack_m_str = lack_m_count == 0 ? DocmData.GetLabel(109) : (Util.LongValueToCommaString(lack_m_count)) + DocmData.GetLabel(28270);
            m_ui_container[trans]["resource_item[" + i + "]"]["resource_desc"].text = lack_m_str;
            m_ui_container[trans]["resource_item[" + i + "]"]["resource_icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, i);
            m_ui_container[trans]["time_desc"].text = Util.TimeToFormatString((int)(TimerManager.GameTime() - arh.m_time));
            m_ui_container[trans]["distance_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 105);
        }
    }
    #region 
    /// <summary>
    /// Always creates all five keys, 0 to 4, so the indexing in SetRequestScrollView and in the
    /// controller's send never misses a key.
    /// </summary>
    private void ResetResource()  // 置零
    {
        m_resource_dic = new Dictionary<int, int>();
        for (int i = 0; i < 5; i++)
        {
            m_resource_dic.Add(i, 0);  // 以 k 为单位
        }
    }

    /// <summary>
    /// Sums every amount except the one keyed res_id. The default -1 matches no key and gives the
    /// full total. For example, with {3,0,5,0,2} and res_id 2, the result is 5.
    /// </summary>
    private int GetSelectCapacity(int res_id = -1)
    {
        int select_capacity = 0;
        foreach (KeyValuePair<int, int> pair in m_resource_dic)
        {
            if (pair.Key == res_id)
            {
                continue;
            }
            select_capacity += pair.Value;
        }
        return select_capacity;
    }
    #endregion
}
