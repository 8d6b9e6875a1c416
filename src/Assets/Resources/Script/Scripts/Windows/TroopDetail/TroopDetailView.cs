/*
 * Shows one troop's details and lets the player pick how many to dismiss. view_open needs the
 * brief, detail and buff that TroopDetailCtl adds, and stops before showing anything if one is
 * missing. It then fills the name and type, the stat stars, the dismiss controls and the bonus
 * values. Two callbacks keep the dismiss slider and number input in step: moving the slider writes
 * the rounded count into the input and switches the button state. Finishing the input clamps the
 * number to the owned count and moves the slider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TroopDetailView : WindowBaseView
{
    UIPlayTween play_tween;
    private TabGroup tab_requirements_status_group = new TabGroup();
    /// <summary>
    /// Switches between the can-dismiss and cannot-dismiss button states.
    /// </summary>
    private TabGroup tab_dismiss_btn_status_group = new TabGroup();
    private TroopDetail m_detail;
    private TroopBrief m_brief;
    private TroopBuff m_buff;
    /// <summary>
    /// When false, the dismiss slider, input and status are hidden.
    /// </summary>
    private bool m_display_dismiss_status;

    private readonly string[] needAddWidgetObj = new string[] {
                "item_icon_root",
                "item_basic_root",
                "item_detail_root",
                "attack_icon_root",
                "defense_icon_root",
                "life_icon_root",
                "speed_icon_root",
                "dismiss_slider_input",
                "dismiss_slider",
                "dismiss_status_root",
                "can_dismiss_status",
                "can_not_dismiss_status",
                "bonuses_panel",
                "bonuses_list",
                "bonus_attack_root",
                "bonus_defense_root",
                "bonus_life_root",
                "bonus_speed_root",
                "bonus_upkeep_root",
                "bonus_load_root"
    };

    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare(needAddWidgetObj);

        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_dismiss_status"].transform);
        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_not_dismiss_status"].transform);

        m_ui_container["dismiss_slider_input"].inputCallBack = DismissInputOverCallBack;
        m_ui_container["dismiss_slider"].sliderCallBack = OnDismisSliderChange;
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        m_ui_container["page_bg"]["frame_front_bg_root"].icon = DataUtil.GetIconName(1001, 32);

        // Each missing key ends the open before the window is activated.
        if (!hash_param.ContainsKey("brief")) { yield break; }
        m_brief = (TroopBrief)hash_param["brief"];

        if (!hash_param.ContainsKey("detail")) { yield break; }
        m_detail = (TroopDetail)hash_param["detail"];

        if (!hash_param.ContainsKey("buff")) { yield break; }
        m_buff = (TroopBuff)hash_param["buff"];

        Util.SetActive(m_trans, true);
        play_tween.Play(true);
        
        // Read unchecked; TroopDetailCtl always adds this key.
        m_display_dismiss_status = (bool)hash_param["display_dismiss_status"];

        SetItemBasicInfo();
        SetItemDetailInfo();
        SetItemBonuses();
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

        yield break;
    }

    IEnumerator view_dismiss_btn(Hashtable map)
    {
        yield break;
    }

    private void SetItemBasicInfo()
    {
        m_ui_container["item_icon_root"]["item_icon_sp"].icon = m_brief.m_icon_name;
        m_ui_container["item_basic_root"]["item_name_lb"].text = m_brief.m_name;
        m_ui_container["item_basic_root"]["item_type_lb"].text = DocmData.GetLabel(17001) + m_detail.m_attribute.m_category_desc;

        // Strategy troops use different strong and weak labels and a blue style for the strong
        // label; other troops use green.
        if (m_detail.m_attribute.m_is_strategy)
        {
            m_ui_container["item_basic_root"]["Strong_vs_lb"].text = DocmData.GetLabel(17047) + m_detail.m_attribute.m_strong_vs;
            UiUtil.SetLabelStyle(m_ui_container["item_basic_root"]["Strong_vs_lb"].transform, LabelStyle.Blue24N);
            m_ui_container["item_basic_root"]["weak_vs_lb"].text = DocmData.GetLabel(17048) + m_detail.m_attribute.m_weak_vs;
        }
        else
        {
            m_ui_container["item_basic_root"]["Strong_vs_lb"].text = DocmData.GetLabel(17003) + m_detail.m_attribute.m_strong_vs;
            UiUtil.SetLabelStyle(m_ui_container["item_basic_root"]["Strong_vs_lb"].transform, LabelStyle.Green24N);
            m_ui_container["item_basic_root"]["weak_vs_lb"].text = DocmData.GetLabel(17004) + m_detail.m_attribute.m_weak_vs;
        }
    }

    private void SetItemDetailInfo()
    {
        m_ui_container["item_detail_root"]["other_info_root"]["item_own_lb"].text = DocmData.GetEscLabel(17002, Util.LongValueToCommaString(m_brief.m_own));
        m_ui_container["item_detail_root"]["other_info_root"]["force_lb"].text = DocmData.GetLabel(17005) + m_detail.m_attribute.m_force;
        m_ui_container["item_detail_root"]["other_info_root"]["upkeep_lb"].text = DocmData.GetEscLabel(17006, m_detail.m_attribute.m_upkeep.ToString());
        m_ui_container["item_detail_root"]["other_info_root"]["load_lb"].text = DocmData.GetLabel(17007) + m_detail.m_attribute.m_load;

        m_ui_container["attack_icon_root"].active = true;
        // Each stat has five star icons, and icon i shows when i is below the star count. A value
        // of 3 shows icons 0 to 2, and anything above 5 shows all five.
        for (int i = 0; i < 5; i++)
        {
            string icon_name = Util.AddParam(i) + "icon_sp";
            m_ui_container["attack_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_attack;
        }

        m_ui_container["defense_icon_root"].active = true;
        for (int i = 0; i < 5; i++)
        {
            string icon_name = Util.AddParam(i) + "icon_sp";
            m_ui_container["defense_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_denfense;
        }

        m_ui_container["life_icon_root"].active = true;
        for (int i = 0; i < 5; i++)
        {
            string icon_name = Util.AddParam(i) + "icon_sp";
            m_ui_container["life_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_health;
        }

        m_ui_container["speed_icon_root"].active = true;
        for (int i = 0; i < 5; i++)
        {
            string icon_name = Util.AddParam(i) + "icon_sp";
            m_ui_container["speed_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_speed;
        }

        // With no troops owned, the slider, its thumb and the input are made unclickable.
        if (m_detail.m_own <= 0)
        {
            UiUtil.SetSelfClickable(m_ui_container["dismiss_slider"]["slider_thumb"].transform, false);
            m_ui_container["dismiss_slider_input"].clickable = false;
            m_ui_container["dismiss_slider"].clickable = false;
        }
        else
        {
            UiUtil.SetSelfClickable(m_ui_container["dismiss_slider"]["slider_thumb"].transform, true);
            m_ui_container["dismiss_slider_input"].clickable = true;
            m_ui_container["dismiss_slider"].clickable = true;
        }

        // Every open starts with nothing selected and the button in the cannot-dismiss state.
        m_ui_container["dismiss_slider"].sliderValue = 0;
        tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_dismiss_status"].transform);
        m_ui_container["dismiss_slider_input"].input.value = "0";


        if (!m_display_dismiss_status) 
        {
            m_ui_container["dismiss_slider"].active = false;
            m_ui_container["dismiss_slider_input"].active = false;
            m_ui_container["dismiss_status_root"].active = false;
        }
        else
        {
            m_ui_container["dismiss_slider"].active = true;
            m_ui_container["dismiss_slider_input"].active = true;
            m_ui_container["dismiss_status_root"].active = true;
        }

    }

    /// <summary>
    /// Each buff value is converted to text and inserted into the same label template.
    /// </summary>
    private void SetItemBonuses()
    {
        m_ui_container["bonus_attack_root"]["bonus_attack_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_attack_buff.ToString());
        m_ui_container["bonus_defense_root"]["bonus_defense_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_defense_buff.ToString());
        m_ui_container["bonus_life_root"]["bonus_life_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_life_buff.ToString());
        m_ui_container["bonus_speed_root"]["bonus_speed_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_speed_buff.ToString());
        m_ui_container["bonus_upkeep_root"]["bonus_upkeep_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_upkeep_buff.ToString());
        m_ui_container["bonus_load_root"]["bonus_load_num"].text = DocmData.GetEscLabel(2, m_buff.m_troop_load_buff.ToString());
    }

    /// <summary>
    /// Strips commas and treats empty text as 0. Text that cannot be parsed falls back to the full
    /// owned count, and the result is clamped to between 0 and owned. The slider becomes count /
    /// owned: typing 1,200 with 1,000 owned gives 1,000 and a slider of 1.
    /// </summary>
    private void DismissInputOverCallBack()
    {
        string troop_num_str = m_ui_container["dismiss_slider_input"].text;
        troop_num_str = troop_num_str.Replace(",", string.Empty);
        int troop_num = 0;
        if (string.IsNullOrEmpty(troop_num_str))  
        {
            troop_num_str = "0";
        }
        if (!int.TryParse(troop_num_str, out troop_num))
        {
            troop_num = this.m_detail.m_own;
        }
        if (troop_num < 0)
        {
            troop_num = 0;
        }
        else if (troop_num > this.m_detail.m_own)
        {
            troop_num = this.m_detail.m_own;
        }
        float slider_value = 0;
        // With nothing owned the slider stays at 0.
        if (this.m_detail.m_own > 0)
        {
            slider_value = (float)(troop_num) / (float)(this.m_detail.m_own);
        }
        m_ui_container["dismiss_slider"].sliderValue = slider_value;
        UIInput.current.value = Util.LongValueToCommaString(troop_num);
    }

    /// <summary>
    /// Count is owned × slider, rounded to nearest: 250 owned at 0.5 gives 125. A count of zero or
    /// less shows the cannot-dismiss state, and any higher count shows the can-dismiss state.
    /// </summary>
    private void OnDismisSliderChange()
    {
        double value = m_ui_container["dismiss_slider"].sliderValue;
        float fvalue = (float)(this.m_detail.m_own * value);
        int troop_num = Mathf.RoundToInt(fvalue);
        // Clamped so rounding never exceeds the owned count.
        if (troop_num > this.m_detail.m_own)
        {
            troop_num = this.m_detail.m_own;
        }
        m_ui_container["dismiss_slider_input"].input.value = Util.LongValueToCommaString(troop_num);
        if (troop_num <= 0)
        {
            tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_dismiss_status"].transform);
        }
        else
        {
            tab_dismiss_btn_status_group.SetTab(m_ui_container["can_dismiss_status"].transform);
        }
    }
}
