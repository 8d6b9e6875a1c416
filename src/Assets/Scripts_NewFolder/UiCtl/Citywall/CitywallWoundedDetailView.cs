/*
 * Renders the wounded troop detail window from the brief, detail and buff values in the open
 * parameters, and links an abandon slider with its text input. view_init prepares the named
 * widgets, registers the two abandon button states and hooks both callbacks, so it must run before
 * any open. An open that lacks brief, detail or buff returns before the window is shown. Otherwise
 * it fills the header, the star rows and the bonuses, and resets the abandon amount to zero. The
 * input callback clamps against m_brief.m_own, while the slider callback scales by m_detail.m_own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CitywallWoundedDetailView : WindowBaseView
{

    private UIPlayTween play_tween;
    CityWallDetail m_detail;
    CityWallBrief m_brief;
    TroopBuff m_buff;

    TabGroup tab_requirements_status_group = new TabGroup();
    TabGroup tab_dismiss_btn_status_group = new TabGroup();

    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init.
    /// </summary>
    private string[] needAddWidgetObj = new string[] { "item_icon_root", "item_basic_root", "item_detail_root", "attack_icon_root", "defense_icon_root", "life_icon_root", "speed_icon_root", "abandon_slider_input", "abandon_slider", "abandon_status_root", "can_abandon_status", "can_not_abandon_status", "bonuses_panel", "bonuses_list" };

    #region Init

    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(needAddWidgetObj);
        //资源状态(解散按钮显示)
        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_abandon_status"].transform);
        // can_abandon shows when the chosen count is positive, and can_not_abandon otherwise.
        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_not_abandon_status"].transform);

        m_ui_container["abandon_slider_input"].inputCallBack = DismissInputOverCallBack;
        m_ui_container["abandon_slider"].sliderCallBack = OnDismisSliderChange;
    }
    #endregion

    #region 数据绑定

    /// <summary>
    /// All three keys are required here, so a missing buff also stops the open before the window
    /// becomes active. brief and detail are stored as they are read, so an early return can leave
    /// them updated without anything being rendered.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        if (!hash_param.ContainsKey("brief"))
        {
            yield break;
        }
        m_brief = (CityWallBrief)hash_param["brief"];

        if (!hash_param.ContainsKey("detail"))
        {
            yield break;
        }
        m_detail = (CityWallDetail)hash_param["detail"];


        if (!hash_param.ContainsKey("buff"))
        {
            yield break;
        }
        m_buff = (TroopBuff)hash_param["buff"];

        Util.SetActive(m_trans, true);
        play_tween.Play(true);

        m_ui_container["hospitalwoundeddetail_page"]["pop_window_center"]["center_root"]["frame_front_bg_root"].icon = DataUtil.GetIconName(1001, 32);

        // 兵种头部基本信息
        SetItemBasicInfo();

        // 兵种详细信息
        SetItemDetailInfo();

        // 加成列表
        SetItemBonuses();

        yield break;
    }
    #endregion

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

    // -----------------------------------------------------
    // 点击关闭按钮
    // -----------------------------------------------------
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
        yield break;
    }

    // -----------------------------------------------------
    // 点击放弃按钮
    // -----------------------------------------------------
    IEnumerator view_abandon_btn(Hashtable map)
    {
        yield break;
    }


    // -----------------------------------------------------
    // 兵种头部基本信息
    // -----------------------------------------------------
    void SetItemBasicInfo()
    {
        // 兵种对应的头部图标
        (m_ui_container["item_icon_root"]["item_icon_sp"]).icon = m_brief.m_icon_name;

        // 兵种名称
        (m_ui_container["item_basic_root"]["item_name_lb"]).text = m_brief.m_name;
        // 兵种等级类型
        (m_ui_container["item_basic_root"]["item_type_lb"]).text = DocmData.GetLabel(24001) + m_detail.m_attribute.m_category_desc;
        // 兵种特点
        if (!string.IsNullOrEmpty(m_detail.m_attribute.m_strong_vs))
        {
            (m_ui_container["item_basic_root"]["Strong_vs_lb"]).text = DocmData.GetLabel(24003) + m_detail.m_attribute.m_strong_vs;
        }
        else
        {
            (m_ui_container["item_basic_root"]["Strong_vs_lb"]).active = false;
        }
        // 弱点
        if (!string.IsNullOrEmpty(m_detail.m_attribute.m_weak_vs))
        {
            (m_ui_container["item_basic_root"]["weak_vs_lb"]).text = DocmData.GetLabel(24004) + m_detail.m_attribute.m_weak_vs;
        }
        else
        {
            (m_ui_container["item_basic_root"]["weak_vs_lb"]).active = false;
        }
    }

    // -----------------------------------------------------
    // 兵种详细信息
    // -----------------------------------------------------
    void SetItemDetailInfo()
    {
        // 库存
        (m_ui_container["item_detail_root"]["other_info_root"]["item_own_lb"]).text = DocmData.GetLabel(24002) + Util.LongValueToCommaString(m_brief.m_own);
        (m_ui_container["item_detail_root"]["other_info_root"]["force_lb"]).text = DocmData.GetLabel(24005) + Util.LongValueToCommaString(m_detail.m_attribute.m_force);

        // 攻击相关
        (m_ui_container["attack_icon_root"]).active = true;
        // Star widget names are built from Util.AddParam(i) followed by icon_sp and sit directly
        // under each root. Index i shows when it is below the star count, so m_star_denfense 2
        // shows indices 0 and 1 of the five.
        for (int i = 0; i < 5; i++)
        {
            string temp_widget_name = Util.AddParam(i) + "icon_sp";
            (m_ui_container["attack_icon_root"][temp_widget_name]).active = i < m_detail.m_attribute.m_star_attack;
        }

        // 防御相关
        (m_ui_container["defense_icon_root"]).active = true;
        for (int i = 0; i < 5; i++)
        {
            string temp_widget_name = Util.AddParam(i) + "icon_sp";
            (m_ui_container["defense_icon_root"][temp_widget_name]).active = i < m_detail.m_attribute.m_star_denfense;
        }

        // 生命值相关
        (m_ui_container["life_icon_root"]).active = true;
        for (int i = 0; i < 5; i++)
        {
            string temp_widget_name = Util.AddParam(i) + "icon_sp";
            (m_ui_container["life_icon_root"][temp_widget_name]).active = i < m_detail.m_attribute.m_star_health;
        }

        // With nothing owned, the abandon input cannot be clicked.
        if(m_detail.m_own <= 0)
        {
            m_ui_container["abandon_slider_input"].clickable = false;
        }
        else
        {
            m_ui_container["abandon_slider_input"].clickable = true;
        }

        (m_ui_container["abandon_slider_input"]["num_lb"]).text = "0";
        // Each open resets the slider to 0 and the button to can_not_abandon, matching the "0"
        // written to num_lb just above.
        m_ui_container["abandon_slider"].sliderValue = 0;

        tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_abandon_status"].transform);
    }

    // -----------------------------------------------------
    // 奖励加成
    // -----------------------------------------------------
    void SetItemBonuses()
    {
        (m_ui_container["bonus_attack_root"]["bonus_attack_num"]).text = DocmData.GetEscLabel(2, m_buff.m_troop_attack_buff.ToString());
        (m_ui_container["bonus_defense_root"]["bonus_defense_num"]).text = DocmData.GetEscLabel(2, m_buff.m_troop_defense_buff.ToString());
        (m_ui_container["bonus_life_root"]["bonus_life_num"]).text = DocmData.GetEscLabel(2, m_buff.m_troop_life_buff.ToString());
    }

    // ---------------
    // 转换类型
    // ---------------
    string GetType(int type)
    {
        // Maps 1 to Sky and 2 to Ground, 0 and 3 to their own digits, and any other value to an
        // empty string.
        string str = string.Empty;
        switch (type)
        {
            case 0:
                str = "0";
                break;
            case 1:
                str = "Sky";
                break;
            case 2:
                str = "Ground";
                break;
            case 3:
                str = "3";
                break;
            default:
                break;
        }

        return str;
    }

    /// <summary>
    /// 完成了对解散输入框的响应
    /// </summary>
    void DismissInputOverCallBack()
    {
        // Commas are removed before parsing, so formatted text such as "2,400" reads as 2400, and
        // empty text counts as 0.
        string str_value = m_ui_container["abandon_slider_input"].text;
        str_value = str_value.Replace(",", string.Empty);
        
        int int_value = 0;
        if (string.IsNullOrEmpty(str_value))
        {
            str_value = "0";
        }

        // Text that cannot be parsed selects the full m_brief.m_own amount.
        if (false == int.TryParse(str_value, out int_value))
        {
            int_value = m_brief.m_own;
        }

        // Clamps to 0..m_brief.m_own. For example, own 300 with input 450 gives 300 and a slider
        // value of 1.0.
        if (int_value < 0)
        {
            int_value = 0;
        }
        else if (int_value > m_brief.m_own)
        {
            int_value = m_brief.m_own;
        }

        float value = 0;
        // Avoids dividing by zero: with nothing owned the slider is set to 0.
        if (m_brief.m_own > 0)
        {
            value = (float)int_value / (float)m_brief.m_own;
        }
       
        m_ui_container["abandon_slider"].sliderValue = value;
        // Writes the clamped, comma-formatted count back into the input that raised this callback.
        UIInput.current.value = Util.LongValueToCommaString(int_value);
    }

    /// <summary>
    /// 完成了解散滑动条的响应
    /// </summary>
    void OnDismisSliderChange()
    {
        double slider_value = m_ui_container["abandon_slider"].sliderValue;

        // Scales the slider fraction by m_detail.m_own. For example, own 40 at slider 0.3 gives
        // 12.
        float value = (float)(m_detail.m_own * slider_value);
        int int_value = Mathf.RoundToInt(value);

        // Caps the rounded count at m_detail.m_own.
        if(int_value > m_detail.m_own)
        {
            int_value = m_detail.m_own;
        }
        m_ui_container["abandon_slider_input"].input.value = Util.LongValueToCommaString(int_value);   

        //改变button状态
        if(int_value <= 0)
        {
            // Zero leaves the abandon button in its disabled state, and any positive count enables
            // it.
            tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_abandon_status"].transform);
        }
        else
        {
            tab_dismiss_btn_status_group.SetTab(m_ui_container["can_abandon_status"].transform);
        }
    }
}
