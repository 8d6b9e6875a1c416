/*
 * Draws the city wall training window: troop info, a requirement panel, and a count picker made of
 * a text input and a slider that stay in sync. view_open needs the brief, detail and space the
 * controller adds; it keeps the detail and space in fields for the callbacks that follow. For the
 * resource view, the default count is set from the training limits. The slider callback then
 * recomputes the count, train time, gem cost and requirement rows. Requirement rows get their
 * index prepended to their names, and the controller reads that index back on clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CitywallTrainView : WindowBaseView
{
    /// <summary>
    /// Optional tween; when missing, closing hides the root widget directly.
    /// </summary>
    private UIPlayTween play_tween;
    /// <summary>
    /// Switches between the resource panel and the dependency panel.
    /// </summary>
    TabGroup tab_requirements_status_group = new TabGroup();
    /// <summary>
    /// Switches between the can-train and lacking-resources button states.
    /// </summary>
    TabGroup tab_train_btn_status_group = new TabGroup();

    private GameObject resource_list_obj;
    private string resource_item_name = "requirement_item";
    InstantianObjList m_resource_list_inst = new InstantianObjList();
    private GameObject rely_list_obj;
    private string rely_item_name = "rely_requirement_item";
    InstantianObjList m_rely_list_inst = new InstantianObjList();
    private ObjInstantian m_resource_obj = new ObjInstantian();

    /// <summary>
    /// Last cur_status received; sent back to the Citywall and troop detail windows.
    /// </summary>
    private int m_cur_status;
    /// <summary>
    /// Replaced by a fresh model copy each time the requirement rows are rebuilt.
    /// </summary>
    private CityWallDetail m_troop_detail;
    /// <summary>
    /// Remaining troop space; it caps the default count in SetResourceRequirementList.
    /// </summary>
    private CityWallSpace m_space;

    /// <summary>
    /// Widget names handed to m_ui_container.Prepare before any of them are looked up by name.
    /// </summary>
    string[] needAddWidgetObj = new string[] 
    {
        "train_defense_lack_resources_status",
        "train_defense_lack_rely_status", 
        "can_train_status",
        "lack_resources_status", 
        "resource_req_panel", 
        "resource_req_list",
        "item_icon_root", 
        "info_root",
        "train_defense_input",
        "train_defense_slider",
        //train_time
        "train_time",
        "meet_status_root",
        "guide_status_root",
        "rely_info_root",

        "center_root"
    };

    private List<Requirement> m_requirement_list = new List<Requirement>();

    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare(needAddWidgetObj);

        tab_requirements_status_group.AddTab(m_ui_container["train_defense_lack_resources_status"].transform);
        tab_requirements_status_group.AddTab(m_ui_container["train_defense_lack_rely_status"].transform);

        tab_train_btn_status_group.AddTab(m_ui_container["can_train_status"].transform);
        tab_train_btn_status_group.AddTab(m_ui_container["lack_resources_status"].transform);

        resource_list_obj = (GameObject)ResourceManager.Load(m_item_path + resource_item_name);
        rely_list_obj = (GameObject)ResourceManager.Load(m_item_path + rely_item_name);

        m_rely_list_inst.Init(m_ui_container["rely_req_panel"].transform, m_ui_container["rely_req_list"].transform, rely_list_obj, 72f, 0f, 1, InstantianObjList.ScrollDirection.Vertical);
        m_resource_obj.Init(m_ui_container["resource_req_list"].transform, 60f, 224f, 3);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Each missing key ends the open silently with the window left as it was. cur_status is
        // optional and keeps its previous value.
        if (!hash_param.ContainsKey("brief"))
        {
            yield break;
        }
        CityWallBrief brief = (CityWallBrief)hash_param["brief"];

        if (!hash_param.ContainsKey("detail"))
        {
            yield break;
        }
        m_troop_detail = (CityWallDetail)hash_param["detail"];

        if (!hash_param.ContainsKey("space"))
        {
            yield break;
        }
        if (hash_param.ContainsKey("cur_status"))
        {
            m_cur_status = (int)hash_param["cur_status"];
        }
        m_space = (CityWallSpace)hash_param["space"];

        Util.SetActive(m_trans, true);
        play_tween.Play(true);

        // Builds the window in this order: background, troop info, requirement panel. The panel
        // reads m_space and m_troop_detail set just above.
        IconCtrl.LoadIcon(m_ui_container["center_root"]["add_exp_bg"]["bg_paper"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, (int)ICON_SMALL_TEXTURE.CITYWALL_TRAIN_BG));

        SetTroopBasicInfo(brief);
        SetRequirementsStatus();
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    IEnumerator view_close_btn(Hashtable map)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        // Closing returns to the Citywall window without repositioning it, passing back the stored
        // status.
        Hashtable hash_table = new Hashtable();
        hash_table.Add("re_position", false);
        hash_table.Add("train_status", m_cur_status);
        MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_table);
        yield break;
    }

    IEnumerator view_item_stats_btn(Hashtable map)
    {
        // The controller fills troop_id from its stored id before rendering this view.
        int troop_id = (int)map["troop_id"];
        Hashtable hash_table = new Hashtable();
        hash_table.Add("troop_id", troop_id);
        hash_table.Add("cur_status", m_cur_status);
        MsgManager.Broadcast(MsgHelper.Action("CitywallTroopDetail", "action_open"), hash_table);

        yield break;
    }

    IEnumerator view_train_btn(Hashtable map)
    {

        yield break;
    }

    private void SetTroopBasicInfo(CityWallBrief brief)
    {
        m_ui_container["item_icon_root"]["item_icon_sp"].icon = brief.m_icon_name;
        m_ui_container["info_root"]["item_name"].text = brief.m_name;
        m_ui_container["info_root"]["item_type"].text = DocmData.GetLabel(34001) + m_troop_detail.m_attribute.m_category_desc;
        m_ui_container["info_root"]["item_force"].text = DocmData.GetLabel(34005) + m_troop_detail.m_attribute.m_force;
        // The strong-against line is hidden when its text is empty; the weak-against line is
        // always shown.
        if (string.IsNullOrEmpty(m_troop_detail.m_attribute.m_strong_vs))
        {
            m_ui_container["info_root"]["item_strong"].active = false;
        }
        else
        {
            m_ui_container["info_root"]["item_strong"].active = true;
            m_ui_container["info_root"]["item_strong"].text = DocmData.GetLabel(34003) + m_troop_detail.m_attribute.m_strong_vs;
        }
        m_ui_container["info_root"]["item_weak"].text = DocmData.GetLabel(34004) + m_troop_detail.m_attribute.m_weak_vs;
    }

    private void SetRequirementsStatus()
    {
        // A dependency state shows the dependency list. A locked state leaves both requirement
        // tabs as they were. Every other state shows the resource list with the count picker.
        if (m_troop_detail.m_requirement_status == (int)DataTable.REQUIREMENT_STATE.RELY)
        {
            tab_requirements_status_group.SetTab(m_ui_container["train_defense_lack_rely_status"].transform);
            SetRelyRequirementList();
            return;
        }

        if (m_troop_detail.m_requirement_status != (int)DataTable.REQUIREMENT_STATE.LOCK)
        {
            tab_requirements_status_group.SetTab(m_ui_container["train_defense_lack_resources_status"].transform);
            SetResourceRequirementList();
        }
    }

    private void SetResourceRequirementList()
    {
        // The default count is cut to 95% when the first limiting material requirement is food or
        // coin and that resource's upkeep exceeds its production. The loop stops at the first
        // limiting material either way.
        float reduce = 1;
        for (int i = 0, count = m_troop_detail.m_requirement.Count; i < count; i++)
        {
            Requirement require = m_troop_detail.m_requirement[i];
            if (require.m_is_the_limit && require.m_type == (int)DataTable.RESOURCE_REQIREMENT_TYPE.MATERIAL)
            {
                if ((require.m_id == (int)DataTable.RESOURCE_REQUIRE_ID.FOOD || require.m_id == (int)DataTable.RESOURCE_REQUIRE_ID.COIN) && ResourceModel.GetTotalUpkeep(require.m_id) > ResourceModel.GetTotalProduction(require.m_id))
                {
                    reduce = 0.95f;
                }
                break;
            }
        }

        // The training maximum is lowered to the remaining space on the held detail object.
        if (m_troop_detail.m_max_train_num > m_space.m_left)
        {
            m_troop_detail.m_max_train_num = m_space.m_left;
        }

        m_ui_container["train_defense_slider"].sliderValue = 0;
        if (m_space.m_left <= 0)
        {
            m_ui_container["train_full_tab_status"].SetTab();
        }
        else
        {
            m_ui_container["other_tab_status"].SetTab();
        }
        tab_train_btn_status_group.SetTab(m_ui_container["can_train_status"].transform);
        m_ui_container["train_defense_input"].inputCallBack = TrainInputOverCallBack;
        m_ui_container["train_defense_slider"].sliderCallBack = OnTrainSliderChange;

        // Example: max train 200 with reduce 0.95 gives 190. With max population 150 this is
        // capped to 150 and the slider set to 150/150 = 1. A result of 0 is raised to 1.
        int train_num = (int)(m_troop_detail.m_max_train_num*reduce);
        if (train_num <= 0)
        {
            train_num = 1;
        }
        if (train_num > m_troop_detail.m_max_population_num)
        {
            train_num = m_troop_detail.m_max_population_num;
        }
        m_ui_container["train_defense_input"].input.value = Util.LongValueToCommaString(train_num);

        // Guards the slider ratio against division by zero.
        if (m_troop_detail.m_max_population_num == 0)
        {
            m_ui_container["train_defense_slider"].sliderValue = 0;
        }
        else
        {
            m_ui_container["train_defense_slider"].sliderValue = train_num * 1.0f / m_troop_detail.m_max_population_num;
        }

        m_ui_container["train_defense_input"].clickable = true;
        // Runs the slider handler by hand so the input, time, gems, button tab and rows match the
        // slider just set.
        OnTrainSliderChange();

        int cur_num = 1;
        // Reads back the count the slider handler wrote and rebuilds the rows with it.
        cur_num = (int)Util.CommaStringToLongValue(m_ui_container["train_defense_input"]["num_lb"].text);
        UpdateResourceRequirementList(cur_num);
    }

    private void UpdateResourceRequirementList(int num)
    {
        // Reloads the detail by id so the rows use current model values, then makes one row per
        // requirement.
        m_troop_detail = CityWallModel.GetCityWallDetail(m_troop_detail.m_id);
        List<Transform> list = new List<Transform>();
        m_requirement_list = m_troop_detail.m_requirement;
        m_resource_obj.Instantiate(m_requirement_list.Count, ref list);

        // Starts false and is shared by all rows, so once any row lacks, the instant-train button
        // stays disabled for the rest.
        bool is_lack = false;
        for (int i = 0; i < m_requirement_list.Count; i++)
        {
            SetRequirementValue(list[i], i, num, ref is_lack);
        }
    }

    private void SetRequirementValue(Transform trans, int index, int num, ref bool is_lack)
    {
        Requirement require = m_troop_detail.m_requirement[index];
        // Meet state is recomputed for the count only when it exceeds the training maximum;
        // otherwise the model's stored state is used.
        if (num > m_troop_detail.m_max_train_num)
        {
            require = CityWallModel.UpdateRequirementMeet(require, num);
        }
        // The index prefix lets the controller's action__d_requirement_item find which requirement
        // was clicked.
        trans.name = Util.AddParam(index) + trans.name;

        // Only material and city-level rows get values. Each shows one of three states: limit,
        // met, or not met, and only not met marks the list as lacking.
        if (require.m_type == (int)DataTable.RESOURCE_REQIREMENT_TYPE.MATERIAL || require.m_type == (int)DataTable.RESOURCE_REQIREMENT_TYPE.CITY_LEVEL)
        {
            if (require.m_is_the_limit)
            {
                m_ui_container[trans]["requirement_item_status"]["limit_status"]["Label"].text = Util.LongValueToString(require.m_own, 1);
                m_ui_container[trans]["requirement_item_status"]["limit_status"].active = true;
                m_ui_container[trans]["requirement_item_status"]["meet_status"].active = false;
                m_ui_container[trans]["requirement_item_status"]["not_meet_status"].active = false;
            }
            else if (require.m_meeted == true)
            {
                m_ui_container[trans]["requirement_item_status"]["meet_status"]["Label"].text = Util.LongValueToString(require.m_own, 1);
                m_ui_container[trans]["requirement_item_status"]["limit_status"].active = false;
                m_ui_container[trans]["requirement_item_status"]["meet_status"].active = true;
                m_ui_container[trans]["requirement_item_status"]["not_meet_status"].active = false;
            }
            else
            {
                is_lack = true;
                m_ui_container[trans]["requirement_item_status"]["not_meet_status"]["Label"].text = Util.LongValueToString(require.m_own, 1);
                m_ui_container[trans]["requirement_item_status"]["limit_status"].active = false;
                m_ui_container[trans]["requirement_item_status"]["meet_status"].active = false;
                m_ui_container[trans]["requirement_item_status"]["not_meet_status"].active = true;
            }
            m_ui_container[trans]["item_icon_sp"].icon = require.m_icon_name;
            // Needed amount is ceil(require × count / (reduce + 1)). For example, 30 × 10 / 1.5 =
            // 200, and 7 × 3 / 2 = 10.5, which rounds up to 11.
            m_ui_container[trans]["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToString(Mathf.CeilToInt(require.m_require*num / (require.m_reduce_resource+1f)), 1);

            UiUtil.SetWidgetLeftRight(m_ui_container[trans]["requirement_item_status"].transform, m_ui_container[trans]["need_desc"].transform, 0, true);
        }

        if (is_lack)
        {
            m_ui_container["instant_train_btn_root"]["instant_train_btn"].active = false;
            m_ui_container["instant_train_btn_root"]["can_not_instant_train_btn"].active = true;
        }
        else
        {
            m_ui_container["instant_train_btn_root"]["instant_train_btn"].active = true;
            m_ui_container["instant_train_btn_root"]["can_not_instant_train_btn"].active = false;
        }
    }

    private void SetRelyRequirementList()
    {
        List<Transform> list = new List<Transform>();
        m_rely_list_inst.GopInstantiate(m_troop_detail.m_requirement.Count, ref list, true, false);
        DataUtil.SetRequireListValues(list, m_troop_detail.m_requirement, true);
    }

    /// <summary>
    /// A lower value means higher priority. Unmet requirements get -10000, so in an ascending sort
    /// they come before any met one. Type offsets order the rest, from troop (-5) and achievement
    /// level (-6) down to city level (0). For example, an unmet troop requirement gives -10005 and
    /// a met material gives -1.
    /// </summary>
    private int GetRequireDisplayOrder(Requirement req)
    {
        int order = 0;
        //如果满足了需求，就不显示在上面
        if (req.m_meeted == false)
        {
            order -= 10000;
        }
        switch (req.m_type)
        {
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.CITY_LEVEL:
                break;
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.MATERIAL:
                order -= 1;
                break;
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.BUILDING:
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.LODGE:
                order -= 2;
                break;
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.STUDY:
                order -= 3;
                break;
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.TROOP:
                order -= 5;
                break;
            case (int)DataTable.RESOURCE_REQIREMENT_TYPE.ACHIEVLEVEL:
                order -= 6;
                break;
        }
        return order;
    }

    private void TrainInputOverCallBack()
    {
        string str = m_ui_container["train_defense_input"].text;
        // Removes commas first. Text that still fails to parse falls back to the training maximum.
        str = Util.CommaStringToLongValue(str).ToString();
        int num = 0;
        if (string.IsNullOrEmpty(str))
        {
            str = "0";
        }
        if (!int.TryParse(str, out num))
        {
            num = m_troop_detail.m_max_train_num;
        }
        // The count is held to 1..max population. When max population is 0, the upper bound wins
        // and the count becomes 0.
        if (num < 1)
        {
            num = 1;
        }
        if (num > m_troop_detail.m_max_population_num)
        {
            num = m_troop_detail.m_max_population_num;
        }

        float slider_value = 0;
        if (m_troop_detail.m_max_population_num > 0)
        {
            slider_value = (float)num / (float)m_troop_detail.m_max_population_num;        
        }
        m_ui_container["train_defense_slider"].sliderValue = slider_value;
        // Writes the clamped value back into the input now being edited. This method itself
        // updates only the slider position and the time label.
        UIInput.current.value = Util.LongValueToCommaString(num);

        m_ui_container["train_time"]["time_lb"].text = Util.SecToDHMS(CityWallModel.GetRealTrainTime(m_troop_detail.m_id, num));
        DataUtil.SetBtnInnerInfo(m_ui_container["train_time"].transform);
    }

    private void OnTrainSliderChange()
    {
        // Example: population 150 and slider 0.333 give 49.95, which rounds to 50. A 0 becomes 1,
        // then the upper cap applies.
        int num = Mathf.RoundToInt((float)m_troop_detail.m_max_population_num * m_ui_container["train_defense_slider"].sliderValue);
        if (num == 0)
        {
            num = 1;
        }

        if (num > m_troop_detail.m_max_population_num)
        {
            num = m_troop_detail.m_max_population_num;
        }
        m_ui_container["train_defense_input"].input.value = Util.LongValueToCommaString(num);

        m_ui_container["train_time"]["time_lb"].text = Util.SecToDHMS(CityWallModel.GetRealTrainTime(m_troop_detail.m_id, num));
        DataUtil.SetBtnInnerInfo(m_ui_container["train_time"].transform);

        UpdateResourceRequirementList(num);

        UpdateGemLabel(num);

        // num reaches 0 here only when max population is 0, and then the lacking-resources button
        // tab is shown.
        if (num > 0)
        {
            tab_train_btn_status_group.SetTab(m_ui_container["can_train_status"].transform);
        }
        else
        {
            tab_train_btn_status_group.SetTab(m_ui_container["lack_resources_status"].transform);
        }
    }

    private void UpdateGemLabel(int cur_num)
    {
        // Gem cost for the chosen count comes from the model and is shown with comma grouping.
        int gems = CityWallModel.GetTrainGems(m_troop_detail.m_id, cur_num);
        m_ui_container["gem_num"]["gem_lb"].text = Util.LongValueToCommaString(gems);
        DataUtil.SetBtnInnerInfo(m_ui_container["gem_num"].transform);
    }
}
