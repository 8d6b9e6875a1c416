/*
 * Drives the window where the player picks how much of each resource to send in a transport march.
 * SetSelectResourcesPage reads the march parameters, the owned resources, the marketplace limit
 * and tax rate, and the march time from the hashtable. It then builds one row per owned resource
 * and fills the summary areas. Two parallel lists are kept: m_resource_list holds what the player
 * owns, while m_march_param.m_resource_list reuses Resource.m_own to hold the amount selected for
 * transport. Row slider and input callbacks change the selection, cap it by limit, stock and tax,
 * and redraw the queue icons, remaining stock and load bar; the transport button broadcasts the
 * final march parameters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransportSelectView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private TabGroup m_transport_select_window_tab_group = new TabGroup();
    private ObjInstantian m_resource_queue_panel_obj = new ObjInstantian();
    private InstantianObjList m_resource_list_panel_inst = new InstantianObjList();
    /// <summary>
    /// Owned resources, one per list row. SetResourceInfoRoot reads positions 0 to 4 from this
    /// list, so it must hold at least five entries in the same order as the selection list.
    /// </summary>
    private List<Resource> m_resource_list = new List<Resource>();
    /// <summary>
    /// Selection state sent on transport. Its m_resource_list entries carry the chosen amount in
    /// m_own, and UpdateMarchParamResource replaces them in place.
    /// </summary>
    private MarchSelectParam m_march_param = new MarchSelectParam();
    /// <summary>
    /// Widget names handed to GopInstantiate for every resource row.
    /// </summary>
    private List<string> m_drag_camera_without_list = new List<string>();
    /// <summary>
    /// Most that one transport can carry in total. It caps each row and the sum of all rows.
    /// </summary>
    private long m_resource_limit;
    private float m_tax_rate;
    /// <summary>
    /// m_tax_rate divided by 100 and used as a multiplier: a rate of 10 gives 0.1, so moving 1,000
    /// costs 1,100 of stock.
    /// </summary>
    private float m_tax_rate_percent;
    private int m_march_time;

    /// <summary>
    /// Widgets registered with the container in view_init before any lookup by name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]
    {
        "select_resources_page",
        "load_progress_bar",
        "item_slider_bar",
        "item_input",
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_transport_select_window_tab_group.AddTab(m_ui_container["select_resources_page"].transform);
        m_resource_queue_panel_obj.Init(m_ui_container["resource_queue_root"].transform, 0.0f, 0.0f, 1, false);
        m_resource_list_panel_inst.Init(m_ui_container["resource_list_panel"].transform,
            m_ui_container["resource_list_root"].transform,
            null,
            0.0f,
            0.0f,
            1,
            InstantianObjList.ScrollDirection.Vertical,
            false);
        m_drag_camera_without_list.Add("item_slider_bar");
        m_drag_camera_without_list.Add("slider_thumb");
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        // Plays the open tween forward on the window object, which view_init set as its target.
        m_play_tween.Play(true);

        // page_state is fixed at 0, so opening always shows the select-resources page.
        int page_state = 0;
        switch (page_state)
        {
            case 0:
                SetSelectResourcesPage(hash_param);
                break;
        }
        yield break;
    }

    public void view_refresh(Hashtable hash_param)
    {
        SetSelectResourcesPage(hash_param);
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        var box_collider = UiUtil.SetClickable(this.transform, false);
        if (box_collider != null)
        {
            box_collider.enabled = true;
        }
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            // Without a tween the window is simply hidden.
            m_ui_container[m_trans].active = false;
        }
        // Stops the once-a-second UpdateSelectResourcesPage repeat started by
        // SetSelectResourcesPage.
        this.CancelInvoke();
        yield break;
    }

    private void SetSelectResourcesPage(Hashtable hash_param)
    {
        // Cancelled first so that reopening or view_refresh does not stack a second repeating call
        // on top of the one already running.
        CancelInvoke("UpdateSelectResourcesPage");
        m_transport_select_window_tab_group.SetTab("select_resources_page");
        m_ui_container["resource_queue_info_root"]["transport_select_resource_icon_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 14);

        // The keys march_param, resource_list, market_brief and march_time are read unchecked, and
        // march_time must be a boxed int.
        m_march_param = (MarchSelectParam)hash_param["march_param"];
        m_resource_list = (List<Resource>)hash_param["resource_list"];
        MarketplaceBrief market_brief = (MarketplaceBrief)hash_param["market_brief"];
        m_resource_limit = market_brief.m_transport_limit;
        m_tax_rate = market_brief.m_cur_tax_rate;
        m_tax_rate_percent = m_tax_rate / 100.0f;
        m_march_time = (int)hash_param["march_time"];

        List<Transform> item_trans_list = new List<Transform>();
        // One row is created per owned resource. SetResourceListItem then names and wires each row
        // using the same index.
        m_resource_list_panel_inst.GopInstantiate(m_resource_list.Count, ref item_trans_list, true, false, m_drag_camera_without_list);
        for (int i = 0; i < item_trans_list.Count; i++)
        {
            SetResourceListItem(item_trans_list[i], i);
        }

        m_ui_container["car_left_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 106);
        m_ui_container["car_right_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 107);

        // The summaries below read m_march_param and the limit and tax just set, so they must run
        // after the reads above.
        SetResourceIcon();
        SetResourceQueueInfoRoot();
        SetResourceInfoRoot(m_march_param.m_resource_list);
        SetLoadInfoRoot();
        SetNextBtnInfoRoot(hash_param);

        // First tick comes after one second, then one every second.
        InvokeRepeating("UpdateSelectResourcesPage", 1.0f, 1.0f);
    }

    //加载 资源图标
    void SetResourceIcon()
    {
        //资源
        m_ui_container["food_info"]["food_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 1);
        m_ui_container["wood_info"]["wood_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 2);
        m_ui_container["rock_info"]["rock_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 3);
        m_ui_container["roal_info"]["roal_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 4);
        m_ui_container["gold_info"]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);
    }

    /// <summary>
    /// Its only work is to stop its own repeat once the page is no longer active.
    /// </summary>
    void UpdateSelectResourcesPage()
    {
        if (!m_ui_container["select_resources_page"].active)
        {
            CancelInvoke("UpdateSelectResourcesPage");
            return;
        }
    }

    /// <summary>
    /// Rebuilds the queue of small resource icons from scratch. All items go back to the pool, then
    /// each resource adds one icon per slot it holds. A single running index is shared across
    /// resources, so positions continue where the previous resource stopped.
    /// </summary>
    void SetResourceQueueInfoRoot()
    {
        m_resource_queue_panel_obj.ReturnAllItem();
        List<ResourceQueueBrief> resource_queue_count_list = GetResourceQueueCountList();

        int index = 0;
        for (int i = 0; i < resource_queue_count_list.Count; i++)
        {
            ResourceQueueBrief queue_brief = resource_queue_count_list[i];
            SetResourceQueueValue(queue_brief, ref index);
        }
    }

    /// <summary>
    /// Splits the transport into ten slots of limit / 10 each and hands them out round-robin. Each
    /// pass gives one slot to every resource whose remaining selected amount is above zero and
    /// subtracts the slot size; it stops at ten slots used or ten passes. Example with limit 1,000
    /// (slot 100), food 250 and wood 50: pass 1 gives each one slot (150 and -50 left), and passes
    /// 2 and 3 give food one more each. Food shows 3 icons and wood 1.
    /// </summary>
    private List<ResourceQueueBrief> GetResourceQueueCountList()
    {
        List<ResourceQueueBrief> resource_queue_count_list = InitResourceQueueCountList();
        int max_count = 10;
        // With a limit under 10 this is 0, so any resource with a nonzero selection keeps taking
        // slots until all ten are used.
        long resource_fill_value = (long)(m_resource_limit * 1.0 / max_count);
        int loop_count = 0;
        //轮询
        for (int i = 0; i < max_count; i++)
        {
            for (int j = 0; j < resource_queue_count_list.Count; j++)
            {
                ResourceQueueBrief queue_brief = resource_queue_count_list[j];

                if (queue_brief.m_resource_num > 0)
                {
                    queue_brief.m_count++;
                    loop_count++;
                    queue_brief.m_resource_num -= resource_fill_value;

                    // Writes the updated brief back into slot j by removing and reinserting it.
                    resource_queue_count_list.RemoveAt(j);
                    resource_queue_count_list.Insert(j, queue_brief);

                    // Breaks the inner loop; the check after it ends the outer loop too.
                    if (loop_count >= max_count)
                    {
                        break;
                    }
                }
            }

            if (loop_count >= max_count)
            {
                break;
            }
        }

        return resource_queue_count_list;
    }

    /// <summary>
    /// Starts every selected resource at its chosen amount with zero slots, in the same order as
    /// the selection list.
    /// </summary>
    private List<ResourceQueueBrief> InitResourceQueueCountList()
    {
        List<ResourceQueueBrief> resource_queue_count_list = new List<ResourceQueueBrief>();

        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            ResourceQueueBrief queue_brief = new ResourceQueueBrief();
            Resource resource = m_march_param.m_resource_list[i];
            queue_brief.m_id = resource.m_id;
            queue_brief.m_resource_num = m_march_param.m_resource_list[i].m_own;
            queue_brief.m_count = 0;
            resource_queue_count_list.Add(queue_brief);
        }

        return resource_queue_count_list;
    }

    /// <summary>
    /// Adds m_count icons for one resource. Each icon takes position, scale, alpha and draw order
    /// from MarchSelectModel for the shared index. The index is advanced so the next resource
    /// continues the sequence.
    /// </summary>
    void SetResourceQueueValue(ResourceQueueBrief queue_brief, ref int index)
    {
        for (int i = 0; i < queue_brief.m_count; i++)
        {
            Transform trans = m_resource_queue_panel_obj.AddItem();
            MarchQueuePosBrief transport_queue_brief = MarchSelectModel.GetTransportQueueBriefByIndex(index);
            trans.localPosition = transport_queue_brief.pos;
            trans.localScale = transport_queue_brief.scale;
            m_ui_container[trans].alpha = transport_queue_brief.alpha;
            m_ui_container[trans]["resource_icon"].depth = transport_queue_brief.order;
            m_ui_container[trans]["resource_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TRASNSPORT_REOSURCE, queue_brief.m_id);
            index++;
        }
    }

    void SetResourceQueueItem(Transform trans, int index)
    {
        m_ui_container[trans]["resource_icon"].icon = string.Empty;
    }

    public void view_back_btn(Hashtable hash_param)
    {
        
    }

    //Transport 输送资源
    void SetResourceListItem(Transform trans, int index)
    {
        Resource brief = m_resource_list[index];
        // Prefixes the row name with the resource id. The slider and input callbacks recover the
        // id through Util.GetParamList(parent.name), and SetResourceSliderValue finds the row by
        // this name.
        trans.name = Util.AddParam(brief.m_id) + trans.name;
        m_ui_container[trans]["item_name_desc"].text = brief.m_name;
        m_ui_container[trans]["item_icon"].icon = brief.m_icon_name;

        // The selected amount comes from the march parameters, or is 0 when the resource is not
        // selected.
        int resource_num = (int)GetSelectResourceNum(brief.m_id);
        // The slider spans the smaller of owned stock and transport limit: owning 5,000 with a
        // limit of 2,000 and 500 selected gives 0.25.
        var resource_var = brief.m_own <= m_resource_limit ? brief.m_own : m_resource_limit;
        if (brief.m_own > 0)
        {
            m_ui_container[trans]["item_slider_bar"].sliderValue = (float)(resource_num * 1.0 / resource_var);
            
        }
        else
        {
            // With nothing owned the slider stays at 0.
            m_ui_container[trans]["item_slider_bar"].sliderValue = 0;
        }
        m_ui_container[trans]["item_input"]["imput_num_desc"].text = Util.LongValueToCommaString(resource_num);
        m_ui_container[trans]["item_slider_bar"].sliderCallBack = OnResourceSliderChange;
        m_ui_container[trans]["item_input"].inputCallBack = OnResourceInputChange;
    }

    /// <summary>
    /// Linear search of the selection list by id. Returns 0 when the id is absent or the list is
    /// empty.
    /// </summary>
    long GetSelectResourceNum(int resource_id)
    {
        if (m_march_param.m_resource_list.Count > 0)
        {
            for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
            {
                Resource brief = m_march_param.m_resource_list[i];
                if (brief.m_id == resource_id)
                {
                    return m_march_param.m_resource_list[i].m_own;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Looks up owned stock by id, returning a fresh Resource when the id is absent.
    /// </summary>
    Resource GetOwnResourceBrief(int id)
    {
        for (int i = 0; i < m_resource_list.Count; i++)
        {
            Resource brief = m_resource_list[i];
            if (brief.m_id == id)
            {
                return m_resource_list[i];
            }
        }

        return new Resource();
    }

    /// <summary>
    /// Sums the selected amounts, leaving out except_id. The default of -1 counts every entry.
    /// </summary>
    long GetTotalSelectResourceNum(int except_id = -1)
    {
        long result = 0;
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            Resource brief = m_march_param.m_resource_list[i];
            if (brief.m_id == except_id)
            {
                continue;
            }
            result += m_march_param.m_resource_list[i].m_own;
        }

        return result;
    }

    /// <summary>
    /// Replaces the entry with the same id in the selection list. Does nothing if no entry matches.
    /// </summary>
    void UpdateMarchParamResource(Resource item)
    {
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            if (item.m_id == m_march_param.m_resource_list[i].m_id)
            {
                m_march_param.m_resource_list.RemoveAt(i);
                m_march_param.m_resource_list.Insert(i, item);
                break;
            }
        }
    }

    /// <summary>
    /// Takes delta_value from the other selections in proportion to their size, rounding each share
    /// up. Example: delta 300 with wood 600 and rock 400 gives shares of 180 and 120. It runs only
    /// when the other selections exceed the remaining capacity. Because the new amount never
    /// exceeds the limit, total_value is above zero there.
    /// </summary>
    void SetExcessResourceValue(int except_id, long delta_value)
    {
        long total_value = GetTotalSelectResourceNum(except_id);
        long sum = 0;
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            Resource brief = m_march_param.m_resource_list[i];
            if (brief.m_id == except_id)
            {
                continue;
            }

            int change_value = Mathf.CeilToInt(delta_value * (float)(brief.m_own * 1.0 / total_value));
            sum += change_value;
            brief.m_own -= change_value;
            // Writes the reduced amount back to the selection list and redraws that row's slider
            // and input.
            SetResourceSliderValue(brief);
        }

        // Rounding up keeps sum at least delta_value in normal cases; a shortfall is logged with
        // its size.
        if (sum < delta_value)
        {
            Debuger.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + (sum - delta_value) + "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }
    }

    /// <summary>
    /// Redraws the row named after brief's id from a selected amount, then stores that amount in
    /// the selection list. The slider is scaled against min(owned, limit), as in
    /// SetResourceListItem.
    /// </summary>
    private void SetResourceSliderValue(Resource brief)
    {
        // Finds the row only when its instantiated name was resource_list_item before
        // SetResourceListItem added the prefix.
        string name = Util.AddParam(brief.m_id) + "resource_list_item";
        Resource own_brief = GetOwnResourceBrief(brief.m_id);
        var var_value = own_brief.m_own <= m_resource_limit ? own_brief.m_own : m_resource_limit;
        if (own_brief.m_own > 0)
        {
            m_ui_container[name]["item_slider_bar"].sliderValue = (float)(brief.m_own * 1.0 / var_value);
        }
        else
        {
            m_ui_container[name]["item_slider_bar"].sliderValue = 0;
        }
        m_ui_container[name]["item_input"].input.value = Util.LongValueToCommaString(brief.m_own);
        UpdateMarchParamResource(brief);
    }

    /// <summary>
    /// Slider handler. Converts the slider position to an amount and lowers it so that the amount
    /// plus tax fits in owned stock. Any excess over remaining capacity is taken from the other
    /// resources, then the amount is stored and the row and every summary are redrawn.
    /// </summary>
    void OnResourceSliderChange()
    {
        Transform parent = UIProgressBar.current.transform.parent;
        List<string> param_list = Util.GetParamList(parent.name);
        // The id is the first parameter of the row name set in SetResourceListItem.
        int id = int.Parse(param_list[0]);

        // Capacity left for this resource once the other selections are counted.
        long total_seleted = this.m_resource_limit - GetTotalSelectResourceNum(id);
        Resource own_brief = GetOwnResourceBrief(id);
        long p_value = 0;
        long p_sell_value = 0;
        var own_var = own_brief.m_own <= m_resource_limit ? own_brief.m_own : m_resource_limit;
        // Adding 0.5 before truncation rounds to the nearest unit.
        p_value = (long)(own_var * m_ui_container[parent]["item_slider_bar"].sliderValue + 0.5f);
        if (p_value > this.m_resource_limit)
        {
            p_value = this.m_resource_limit;
        }
        // Example with tax 0.1, 1,000 owned, a limit of 2,000 and the slider at 1: p_value is
        // 1,000, whose cost of 1,100 exceeds stock. The cost is capped at 1,000, and p_value
        // becomes 1000 / 1.1 + 0.5, truncated to 909.
        p_sell_value = (long)((1.0f + this.m_tax_rate_percent) * p_value);
        if (p_sell_value > own_brief.m_own)
        {
            p_sell_value = own_brief.m_own;
            p_value = (long)(p_sell_value / (1.0f + this.m_tax_rate_percent) + 0.5f);
        }

        long delta_value;
        // Example: a limit of 2,000 with 1,500 selected elsewhere leaves 500, so choosing 800
        // takes the extra 300 from the other resources.
        if (p_value > total_seleted)
        {
            delta_value = p_value - total_seleted;
            SetExcessResourceValue(id, delta_value);
        }

        Resource brief = new Resource();
        brief.m_id = id;
        brief.m_own = p_value;
        UpdateMarchParamResource(brief);

        m_ui_container[parent]["item_input"].input.value = Util.LongValueToCommaString(p_value);
        if (own_brief.m_own > 0)
        {
            // The slider is reset from the clamped amount, so it reflects the taxed cap rather
            // than where it was dragged.
            m_ui_container[parent]["item_slider_bar"].sliderValue = (float)(p_value * 1.0 / own_var);
        }
        else
        {
            m_ui_container[parent]["item_slider_bar"].sliderValue = 0;
        }
        // Summaries are redrawn after the selection list is updated, since all three read it.
        SetResourceInfoRoot(m_march_param.m_resource_list);
        SetResourceQueueInfoRoot();
        SetLoadInfoRoot();
    }

    /// <summary>
    /// Input handler. Parses the typed number with commas removed, clamps it to between 0 and owned
    /// stock, then to the transport limit. It writes back the formatted number and the matching
    /// slider position. Example: typing 3,000 while owning 2,500 with a limit of 2,000 yields 2,000
    /// and a slider of 1.
    /// </summary>
    void OnResourceInputChange()
    {
        Transform parent = UIInput.current.transform.parent;
        List<string> param_list = Util.GetParamList(parent.name);
        int id = int.Parse(param_list[0]);

        string resource_num_str = m_ui_container[parent]["item_input"].input.value;
        resource_num_str = Util.CommaStringToLongValue(resource_num_str).ToString();
        long resource_num = 0;
        if (string.IsNullOrEmpty(resource_num_str))
        {
            resource_num_str = "0";
        }

        // An unparseable value counts as 0.
        if (!long.TryParse(resource_num_str, out resource_num))
        {
            resource_num = 0;
        }
        Resource own_brief = GetOwnResourceBrief(id);
        if (resource_num < 0)
        {
            resource_num = 0;
        }
        else if (resource_num > own_brief.m_own)
        {
            resource_num = own_brief.m_own;
        }
        if (resource_num > m_resource_limit)
        {
            resource_num = m_resource_limit;
        }

        var var_value = own_brief.m_own <= m_resource_limit ? own_brief.m_own : m_resource_limit;
        float slider_value = 0;
        if (own_brief.m_own > 0)
        {
            slider_value = (float)(resource_num) / var_value;
        }
        UIInput.current.value = Util.LongValueToCommaString(resource_num);
        m_ui_container[parent]["item_slider_bar"].sliderValue = slider_value;
    }

    /// <summary>
    /// Shows the stock left after transport for the five resources, pairing owned and selected
    /// entries by position. Remaining is owned - (1 + tax) × selected, rounded. Example: 10,000
    /// owned and 1,000 selected at 0.1 tax leaves 8,900.
    /// </summary>
    void SetResourceInfoRoot(List<Resource> select_brief_list)
    {
        long value = 0;
        //食物
        {
            Resource brief = m_resource_list[0];
            value = (long)(brief.m_own - (1 + m_tax_rate_percent) * select_brief_list[0].m_own + 0.5f);
            m_ui_container["food_info"]["food_desc"].text = Util.LongValueToString(value, 1);
        }

        //木头
        {
            Resource brief = m_resource_list[1];
            value = (long)(brief.m_own - (1 + m_tax_rate_percent) * select_brief_list[1].m_own + 0.5f);
            m_ui_container["wood_info"]["wood_desc"].text = Util.LongValueToString(value, 1);
        }

        //石头
        {
            Resource brief = m_resource_list[2];
            value = (long)(brief.m_own - (1 + m_tax_rate_percent) * select_brief_list[2].m_own + 0.5f);
            m_ui_container["rock_info"]["rock_desc"].text = Util.LongValueToString(value, 1);
        }

        //青金石
        {
            Resource brief = m_resource_list[3];
            value = (long)(brief.m_own - (1 + m_tax_rate_percent) * select_brief_list[3].m_own + 0.5f);
            m_ui_container["roal_info"]["roal_desc"].text = Util.LongValueToString(value, 1);
        }

        //金币
        {
            Resource brief = m_resource_list[4];
            value = (long)(brief.m_own - (1 + m_tax_rate_percent) * select_brief_list[4].m_own + 0.5f);
            m_ui_container["gold_info"]["gold_desc"].text = Util.LongValueToString(value, 1);
        }
    }

    /// <summary>
    /// Fills the tax and load area. The tax charged is tax × total selected, rounded, and shows "0"
    /// when it rounds to nothing. The load bar is total / limit, kept at 0 when the limit is not
    /// positive, and the label receives both totals joined by an ampersand.
    /// </summary>
    private void SetLoadInfoRoot()
    {
        m_ui_container["rate_lb_root"]["rate_info_desc"].text = DocmData.GetEscLabel(36022, m_tax_rate.ToString()); 
        long total_select_resource = GetTotalSelectResourceNum();
        long p_sell_value = (long)(m_tax_rate_percent * total_select_resource + 0.5f);
        if (p_sell_value > 0)
        {
            m_ui_container["rate_lb_root"]["rate_desc"].text = DocmData.GetEscLabel(115, Util.LongValueToString(p_sell_value, 1)); 
        }
        else
        {
            m_ui_container["rate_lb_root"]["rate_desc"].text = "0";
        }

        m_ui_container["load_info_root"]["load_icon"].icon = DataUtil.GetIconName(1000, 32);
        if (m_resource_limit > 0)
        {
            m_ui_container["load_info_root"]["load_progress_bar"].sliderValue = (float)(total_select_resource * 1.0 / m_resource_limit);
        }
        else
        {
            m_ui_container["load_info_root"]["load_progress_bar"].sliderValue = 0f;
        }
        
        m_ui_container["load_progress_bar"]["desc"].text = DocmData.GetEscLabel(8,
                                                                Util.LongValueToString(total_select_resource, 1) + "&" 
                                                                + Util.LongValueToString(m_resource_limit, 1));
    }

    /// <summary>
    /// Shows the march time formatted by Util.SecToDHMS and the march buff with two decimals.
    /// </summary>
    private void SetNextBtnInfoRoot(Hashtable hash_param)
    {
        m_ui_container["time_lb_root"]["desc"].text = Util.SecToDHMS(m_march_time);

        m_ui_container["buff_lb_root"]["desc"].text = DocmData.GetEscLabel(2, m_march_param.m_buff.ToString("0.00"));
    }

    /// <summary>
    /// Hands the current selection to the TransportSelect controller's action_transport_call.
    /// </summary>
    public void view_transport_btn(Hashtable hash_param)
    {
        Hashtable param_hash = new Hashtable();
        param_hash.Add("march_param", m_march_param);
        MsgManager.Broadcast(MsgHelper.Action("TransportSelect",
            "action_transport_call"), param_hash);
    }
}
