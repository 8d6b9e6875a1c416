/*
 * Renders the troop-training window for one troop. view_init prepares the named widgets, the
 * requirement-status tabs, the row prefabs and the rely list. view_open takes the troop brief and
 * detail from the hash, shows the window and fills in the troop info. The requirement section
 * follows the detail's requirement status: either a rely list, or item requirement rows driven by
 * a slider and a comma-formatted number input. Slider moves go through OnTrainSliderChange2, which
 * writes the count, train time, requirement rows and gem cost. UpdateItemValue refetches the
 * shared m_troop_detail from TrainModel on every change.
 */
using Hashtable = System.Collections.Hashtable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainTroopsView : WindowBaseView
{
    /// <summary>
    /// When the window root has a UIPlayTween, opening plays it forward and closing plays it
    /// backward; without one, closing only deactivates the root.
    /// </summary>
    private UIPlayTween play_tween;

    /// <summary>
    /// Holds the three requirement-status roots added in view_init; SetTab shows the chosen one.
    /// </summary>
    private TabGroup tab_requirements_status_group = new TabGroup();
    private TabGroup tab_train_btn_status_group = new TabGroup();

    private GameObject resource_list_obj;
    /// <summary>
    /// Row prefab names are appended to m_item_path when the prefabs are loaded in view_init.
    /// </summary>
    private string resource_item_name = "requirement_item";
    private InstantianObjList m_resource_list_inst = new InstantianObjList();
    private GameObject rely_list_obj;
    private string rely_item_name = "rely_requirement_item";
    private InstantianObjList m_rely_list_inst = new InstantianObjList();

    /// <summary>
    /// Read from the optional cur_status key in view_open and handed back as train_status when the
    /// close button reopens the Train window.
    /// </summary>
    private int m_cur_status;
    private TroopDetail m_troop_detail;
    private TroopBrief m_troop_brief;
    private int status;

    /// <summary>
    /// Widget names passed to m_ui_container.Prepare in view_init, before any of them is looked up
    /// by name.
    /// </summary>
    private string[] needAddWidgetObj ={
        "pop_window_down_root",
        "train_troops_lack_resources_status",
        "train_troops_lack_rely_status",
        "train_troops_lack_item_status",

        "train_mercenary_item_root",
        "train_item_requirements_root",

        "items_can_train_status",
        "lack_items_status",

        "can_train_status",
        "lack_resources_status",

        "resource_req_panel",
        "resource_req_list",

        "item_icon_root",
        "info_root",

        "train_slider_input",
        "train_slider",
        "train_time",
        "item_train_slider_input",
        "item_train_slider",

        "meet_status_root",
        "guide_status_root",

        "rely_info_root",
        "item_list_bg_sp",

        "item_req_list",
        "item_req_panel",
    };

    /// <summary>
    /// 初始化界面
    /// </summary>
    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(needAddWidgetObj);

        tab_requirements_status_group.AddTab(m_ui_container["train_troops_lack_resources_status"].transform);
        tab_requirements_status_group.AddTab(m_ui_container["train_troops_lack_rely_status"].transform);
        tab_requirements_status_group.AddTab(m_ui_container["train_troops_lack_item_status"].transform);

        // Both prefabs load from m_item_path plus the row name. Only the rely prefab feeds an
        // InstantianObjList; item rows are looked up by name in SetItemRequirementList.
        resource_list_obj = (GameObject)ResourceManager.Load(m_item_path + resource_item_name);
        rely_list_obj = (GameObject)ResourceManager.Load(m_item_path + rely_item_name);

        m_rely_list_inst.Init(m_ui_container["rely_req_panel"].transform, m_ui_container["rely_req_list"].transform,
            rely_list_obj, 72, 180, 1, InstantianObjList.ScrollDirection.Vertical, false);
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param) 
    {
        // Both brief and detail are required, and without either the window is left as it was.
        // cur_status is optional and keeps its previous value when absent.
        if (!hash_param.ContainsKey("brief"))
        {
            yield break;
        }
        m_troop_brief = (TroopBrief)hash_param["brief"];
        if(!hash_param.ContainsKey("detail"))
        {
            yield break;
        }
        if(hash_param.ContainsKey("cur_status"))
        {
            m_cur_status = (int)hash_param["cur_status"];
        }
        m_troop_detail = (TroopDetail)hash_param["detail"];

        m_ui_container["page_bg"]["paper_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_TEXTURE, 32);
        Util.SetActive(m_trans, true);
        play_tween.Play(true);

        IconCtrl.LoadIcon(
            m_ui_container["pop_window_down_root"]["page_bg"]["paper_bg"].transform,
            DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 32), false);

        // SetTroopBasicInfo reads m_troop_detail as well as the brief, so it must run after the
        // detail is stored above.
        SetTroopBasicInfo(m_troop_brief);

        SelectNormalOrMercenary(hash_param);
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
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

    /// <summary>
    /// 关闭界面
    /// </summary>
    IEnumerator view_close_btn(Hashtable map)
    {
        // Besides closing, this returns to an earlier window. status 0 reopens Train with
        // re_position false and the saved train status; any other value refreshes mercenaries in
        // MysteryShop.
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        if (status == 0)
        {
            Hashtable ht = new Hashtable();
            ht.Add("re_position", false);
            ht.Add("train_status", m_cur_status);
            MsgManager.Broadcast(MsgHelper.Action("Train", "action_open"), ht);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("MysteryShop", "action_refresh_mercenary"), new Hashtable());
        }

        yield break;
    }

    IEnumerator view_item_stats_btn(Hashtable map)
    {
        // troop_id must be present as an int; dismiss_callback is forwarded as it is.
        int troop_id = (int)map["troop_id"];

        Hashtable ht = new Hashtable();
        ht.Add("troop_id", troop_id);
        ht.Add("dismiss_callback", map["dismiss_callback"]);
        MsgManager.Broadcast(MsgHelper.Action("TroopDetail", "action_open"), ht);

        yield break;
    }

    IEnumerator view_train_btn(Hashtable map)
    {
        yield break;
    }

    void SetTroopBasicInfo(TroopBrief brief)
    {
        m_ui_container["item_icon_root"]["item_icon_sp"].icon = brief.m_icon_name;
        m_ui_container["info_root"]["item_name"].text = brief.m_name;
        m_ui_container["info_root"]["item_type"].text = DocmData.GetLabel(17001) + m_troop_detail.m_attribute.m_category_desc;
        m_ui_container["info_root"]["item_force"].text = DocmData.GetLabel(17005) + m_troop_detail.m_attribute.m_force.ToString();
        m_ui_container["info_root"]["item_strong"].text = DocmData.GetLabel(17003) + m_troop_detail.m_attribute.m_strong_vs;
        m_ui_container["info_root"]["item_weak"].text = DocmData.GetLabel(17004) + m_troop_detail.m_attribute.m_weak_vs;
    }

    private void SelectNormalOrMercenary(Hashtable hash_param)
    {
        // Always takes the normal item path here: requirements root on, mercenary root off,
        // whatever the hash holds.
        m_ui_container["train_item_requirements_root"].active = true;
        m_ui_container["train_mercenary_item_root"].active = false;

        SetRequirementsStatus();
    }

    private void SetRequirementsStatus()
    {
        // RELY shows the rely tab and list; RESOURCE and every other status show the item tab and
        // the item rows.
        if(TroopEnum.RequirementsStatus.RELY == (TroopEnum.RequirementsStatus)m_troop_detail.m_requirement_status)
        {
            tab_requirements_status_group.SetTab(m_ui_container["train_troops_lack_rely_status"].transform);

            SetRelyRequirementList();
        }
        else if (TroopEnum.RequirementsStatus.RESOURCE == (TroopEnum.RequirementsStatus)m_troop_detail.m_requirement_status)
        {
            tab_requirements_status_group.SetTab(m_ui_container["train_troops_lack_item_status"].transform);

            SetItemRequirementList();
        }
        else
        {
            tab_requirements_status_group.SetTab(m_ui_container["train_troops_lack_item_status"].transform);

            SetItemRequirementList();
        }
    }

    private void SetItemRequirementList()
    {
        // The default count is the full max_train_num, or 95% of it when the first limiting ITEM
        // requirement is food or wood and its upkeep exceeds its production.
        float less_time = 1.0f;
        for (int i = 0, max_i = m_troop_detail.m_requirement.Count; i < max_i; i++)
        {
            Requirement require = m_troop_detail.m_requirement[i];
            if (require.m_is_the_limit && TroopEnum.RequireType.ITEM == (TroopEnum.RequireType)require.m_type)
            {
                if (require.m_id == (int)ResourceType.FOOD || require.m_id == (int)ResourceType.WOOD)
                {
                    if (ResourceModel.GetTotalUpkeep((int)require.m_id) > 
                        ResourceModel.GetTotalProduction((int)require.m_id))
                    {
                        less_time = 0.95f;
                    }
                }
                // The loop stops at the first limiting ITEM requirement, whether or not that
                // requirement is food or wood.
                break;
            }
        }

        m_ui_container["item_train_slider_input"].inputCallBack = TrainInputOverCallBack2;
        m_ui_container["item_train_slider"].sliderCallBack = OnTrainSliderChange2;
        m_ui_container["item_train_slider_input"].clickable = true;
        UiUtil.SetSelfClickable(m_ui_container["item_train_slider"]["slider_thumb"].transform, true);
        // Example: max_train_num 200 with less_time 0.95 gives 190. A result of 0 or less is
        // raised to 1, so the slider never starts at zero.
        int value = (int)(m_troop_detail.m_max_train_num * less_time);
        if(value <= 0)
        {
            value = 1;
        }
        m_ui_container["item_train_slider_input"]["num_lb"].text = Util.LongValueToCommaString(value);
        // The slider fraction is taken against m_max_population_num, not max_train_num: 190 of 400
        // gives 0.475.
        m_ui_container["item_train_slider"].sliderValue = (value * 1.0f) / (m_troop_detail.m_max_population_num);

        m_ui_container["items_can_train_status"].active = true;
        m_ui_container["lack_items_status"].active = false;

        // Runs the slider handler once so the input, train time, rows and gem label match the
        // start value; 0.475 × 400 rounds back to 190.
        OnTrainSliderChange2();

        int cur_input_num = 1;
        // The count used for the need labels is parsed back from the num_lb text, with commas
        // removed.
        cur_input_num = (int)Util.CommaStringToLongValue(m_ui_container["item_train_slider_input"]["num_lb"].text);
        bool can_not_instant = false;
        for (int i = 0; i < m_troop_detail.m_requirement.Count; i++)
        {
            Requirement require = m_troop_detail.m_requirement[i];

            string item_name = Util.AddParam(i) + resource_item_name;
            UITransform require_item_trans = m_ui_container["train_troops_lack_item_status"]["item_req_panel"]["item_req_list"][item_name];
            require_item_trans.active = true;
            // Each row shows exactly one of three states: limit, met or not met. A limit takes
            // precedence over met, and any unmet row turns off instant training.
            if (require.m_is_the_limit)
            {
                require_item_trans["requirement_item_status"]["no_meet_status"].active = false;
                require_item_trans["requirement_item_status"]["meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = true;
                require_item_trans["requirement_item_status"]["limit_status"]["item_resource_lb"].text = Util.LongValueToString(require.m_own, 1);
            }
            else if (require.m_meeted)
            {
                require_item_trans["requirement_item_status"]["no_meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = false;
                require_item_trans["requirement_item_status"]["meet_status"].active = true;
                require_item_trans["requirement_item_status"]["meet_status"]["item_resource_lb"].text = Util.LongValueToString(require.m_own, 1);
            }
            else
            {
                can_not_instant = true;

                require_item_trans["requirement_item_status"]["meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = false;
                require_item_trans["requirement_item_status"]["no_meet_status"].active = true;
                require_item_trans["requirement_item_status"]["no_meet_status"]["item_resource_lb"].text = Util.LongValueToString(require.m_own, 1);
            }

            require_item_trans["item_icon_sp"].icon = require.m_icon_name;
            // Need is the per-troop requirement times the count, divided by (m_reduce_resource +
            // 1) and rounded up: 10 × 5 / (1 + 1) = 25.
            require_item_trans["need_desc"].text = DocmData.GetLabel(89) + 
                Util.LongValueToString(Mathf.CeilToInt(require.m_require * cur_input_num/(require.m_reduce_resource + 1f)), 1);

            UiUtil.SetWidgetLeftRight(require_item_trans["requirement_item_status"].transform, 
                require_item_trans["need_desc"].transform, 0, true);
        }

        if (can_not_instant)
        {
            m_ui_container["instant_root"]["instant_train_btn"].active = false;
            m_ui_container["instant_root"]["can_not_instant_btn"].active = true;
        }
        else
        {
            m_ui_container["instant_root"]["instant_train_btn"].active = true;
            m_ui_container["instant_root"]["can_not_instant_btn"].active = false;
        }

        // The item list holds six named rows, and rows past the requirement count are hidden.
        for (int i = m_troop_detail.m_requirement.Count; i < 6; i++)
        {
            string item_name = Util.AddParam(i) + resource_item_name;
            UITransform require_item_trans = m_ui_container["train_troops_lack_item_status"]["item_req_panel"]["item_req_list"][item_name];
            require_item_trans.active = false;
        }
    }

    private void UpdateItemValue(int num)
    {
        bool can_not_instant = false;

        // The detail is refetched from TrainModel on every slider change and replaces the one
        // given by view_open.
        m_troop_detail = TrainModel.GetTroopDetail(m_troop_detail.m_id);

        for (int i = 0; i < m_troop_detail.m_requirement.Count; i++)
        {
            Requirement require = m_troop_detail.m_requirement[i];

            // For counts above max_train_num, TrainModel.UpdateRequirementMeet recomputes the met
            // state for that count. At or below it, the model's values are shown unchanged.
            if (num > m_troop_detail.m_max_train_num)
            {
                require = TrainModel.UpdateRequirementMeet(require, num);
            }

            string item_name = Util.AddParam(i) + resource_item_name;
            UITransform require_item_trans = m_ui_container["train_troops_lack_item_status"]["item_req_panel"]["item_req_list"][item_name];
            if (require.m_is_the_limit)
            {
                require_item_trans["requirement_item_status"]["no_meet_status"].active = false;
                require_item_trans["requirement_item_status"]["meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = true;
                require_item_trans["requirement_item_status"]["limit_status"]["item_resource_lb"].text = Util.LongValueToString(require.m_own, 1);
            }
            else if (require.m_meeted)
            {
                require_item_trans["requirement_item_status"]["no_meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = false;
                require_item_trans["requirement_item_status"]["meet_status"].active = true;
                require_item_trans["requirement_item_status"]["meet_status"]["item_resource_lb"].text = Util.LongValueToString(require.m_own, 1);
            }
            else
            {
                can_not_instant = true;

                require_item_trans["requirement_item_status"]["meet_status"].active = false;
                require_item_trans["requirement_item_status"]["limit_status"].active = false;
                require_item_trans["requirement_item_status"]["no_meet_status"].active = true;
                require_item_trans["requirement_item_status"]["no_meet_status"]["item_resource_lb"].text =
                    Util.LongValueToString(require.m_own, 1);
            }
            // Uses the same need formula as SetItemRequirementList, with num as the count. Icons
            // and hidden rows are left as SetItemRequirementList set them.
            require_item_trans["need_desc"].text = DocmData.GetLabel(89) + 
                Util.LongValueToString(Mathf.CeilToInt(require.m_require * num/(require.m_reduce_resource + 1f)), 1);

            UiUtil.SetWidgetLeftRight(require_item_trans["requirement_item_status"].transform, 
                require_item_trans["need_desc"].transform, 0, true);
        }

        if (can_not_instant)
        {
            m_ui_container["instant_root"]["instant_train_btn"].active = false;
            m_ui_container["instant_root"]["can_not_instant_btn"].active = true;
        }
        else
        {
            m_ui_container["instant_root"]["instant_train_btn"].active = true;
            m_ui_container["instant_root"]["can_not_instant_btn"].active = false;
        }
    }

    private void SetRelyRequirementList()
    {
        List<Transform> list = new List<Transform> { };
        // GopInstantiate puts one transform per requirement into list, and SetRequireListValues
        // fills them. The panel background is then resized to fit the list.
        m_rely_list_inst.GopInstantiate(m_troop_detail.m_requirement.Count, ref list);
        DataUtil.SetRequireListValues(list, m_troop_detail.m_requirement);
        UiUtil.SetBackgroundHeight(m_ui_container["rely_req_panel"]["rely_req_list"].transform,
                        m_ui_container["rely_req_panel"]["bg"].transform, 10, 5);
    }

    private void TrainInputOverCallBack()
    {
        string str_tmp = m_ui_container["train_slider_input"].text;
        int tmp = 0;
        // Empty text becomes 0 and is then raised to 1. Text that does not parse as an int falls
        // back to max_train_num. The result is clamped to [1, max_train_num].
        if(string.IsNullOrEmpty(str_tmp))
        {
            str_tmp = "0";
        }
        if(!int.TryParse(str_tmp, out tmp))
        {
            tmp = m_troop_detail.m_max_train_num;
        }
        if(tmp < 1)
        {
            tmp = 1;
        }
        else if(tmp > m_troop_detail.m_max_train_num)
        {
            tmp = m_troop_detail.m_max_train_num;
        }

        float per = 0;
        // The slider fraction uses max_population_num as the whole; when max_train_num is 0 or
        // less it stays 0.
        if (m_troop_detail.m_max_train_num > 0)
        {
            per = tmp * 1.0f / m_troop_detail.m_max_population_num;
        }
        m_ui_container["train_slider"].sliderValue = per;
        UIInput.current.value = tmp.ToString();
        m_ui_container["train_time"]["time_lb"].text = Util.SecToDHMS(TrainModel.GetRealTrainTime(
                m_troop_detail.m_id, tmp));
        DataUtil.SetBtnInnerInfo(m_ui_container["train_time"].transform);
    }

    private void TrainInputOverCallBack2()
    {
        string str_tmp = m_ui_container["item_train_slider_input"].text;
        // Commas are stripped by converting to a long and back, so "1,250" becomes "1250".
        str_tmp = Util.CommaStringToLongValue(str_tmp).ToString();
        int tmp = 0;
        if (string.IsNullOrEmpty(str_tmp))
        {
            str_tmp = "0";
        }
        // A value outside int range fails TryParse and falls back to max_train_num before
        // clamping.
        if (!int.TryParse(str_tmp, out tmp))
        {
            tmp = m_troop_detail.m_max_train_num;
        }
        // Clamped to [1, max_population_num]: with a population of 1000, 1250 becomes 1000 and the
        // slider goes to 1.0.
        if (tmp < 1)
        {
            tmp = 1;
        }
        else if (tmp > m_troop_detail.m_max_population_num)
        {
            tmp = m_troop_detail.m_max_population_num;
        }
        float per = 0;
        if (m_troop_detail.m_max_population_num > 0)
        {
            per = tmp * 1.0f / m_troop_detail.m_max_population_num;
        }
        m_ui_container["item_train_slider"].sliderValue = per;
        // The clamped count is written back into the active input with commas.
        UIInput.current.value = Util.LongValueToCommaString((long)tmp);
        m_ui_container["item_train_time"]["time_lb"].text = Util.SecToDHMS(TrainModel.GetRealTrainTime(
                m_troop_detail.m_id, tmp));
        DataUtil.SetBtnInnerInfo(m_ui_container["item_train_time"].transform);
    }

    private void OnTrainSliderChange2()
    {
        // The slider fraction scales max_population_num and is rounded. A zero result is raised to
        // 1, so 0.001 × 400 = 0.4 still trains one troop.
        int cur_num = Mathf.RoundToInt(m_troop_detail.m_max_population_num * m_ui_container["item_train_slider"].sliderValue);

        if (cur_num == 0)
        {
            cur_num = 1;
        }

        m_ui_container["item_train_slider_input"].input.value = Util.LongValueToCommaString(cur_num);
        m_ui_container["item_train_time"]["time_lb"].text = Util.SecToDHMS(TrainModel.GetRealTrainTime(
                m_troop_detail.m_id, cur_num));
        DataUtil.SetBtnInnerInfo(m_ui_container["item_train_time"].transform);

        // Rows and gem cost update last, from the same count written into the input.
        UpdateItemValue(cur_num);
        UpdateGemLabel(cur_num);
    }

    private void UpdateGemLabel(int cur_num)
    {
        // The gem cost for the current count comes from TrainModel and is shown comma-formatted.
        int need_gem = TrainModel.GetTrainGems(m_troop_detail.m_id, cur_num);
        m_ui_container["item_train_gem"]["gem_lb"].text = Util.LongValueToCommaString(need_gem);
        DataUtil.SetBtnInnerInfo(m_ui_container["item_train_gem"].transform);
    }
}
