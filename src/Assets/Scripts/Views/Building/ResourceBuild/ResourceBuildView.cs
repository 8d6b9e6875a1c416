/*
 * Renders the resource building window from the table its controller prepares. It shows own
 * production, total production and capacity figures with titles built from the resource name, and
 * an upkeep amount only when the brief flags upkeep. A two-panel tab group switches between upkeep
 * and no-upkeep, and the function type selects the icon set. view_init captures the scroll view's
 * starting positions so that help-text layout is always offset from those defaults. Closing plays
 * the tween backwards, or hides the root when no tween exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceBuildView : BuildingBaseView
{
    UIPlayTween m_play_tween;
    CameraView m_camera_view;
    /// <summary>
    /// Holds only the upkeep and no-upkeep panels. Open and refresh choose between them with
    /// SetTab.
    /// </summary>
    TabGroup m_upkeep_tab_group = new TabGroup();
    /// <summary>
    /// Captured once in view_init. SetBuildHelpDesc offsets from these stored values rather than
    /// from the current position, so calling it again gives the same layout instead of drifting.
    /// </summary>
    Vector3 m_resource_build_scroll_view_default_pos = new Vector3();
    Vector3 m_resource_build_scroll_view_bottom_right_default_pos = new Vector3();
    LevelHelpInfo m_help_info;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_ui_container.Prepare("self_pro_lb", "total_pro_lb", "total_cap_lb", "total_bon_lb",
            "upkeep_lb", "upkeep_status", "no_upkeep_status", "total_bon_title", "total_cap_title",
            "resource_build_scroll_view");
        m_upkeep_tab_group.AddTab(m_ui_container["upkeep_status"].transform);
        m_upkeep_tab_group.AddTab(m_ui_container["no_upkeep_status"].transform);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["resource_build_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_resource_build_scroll_view_default_pos = m_ui_container["resource_build_scroll_view"].transform.localPosition;
        m_resource_build_scroll_view_bottom_right_default_pos = m_ui_container["resource_build_scroll_view"]["bottom_right"].transform.localPosition;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        // Re-enables the clicks that view_close turned off.
        UiUtil.SetClickable(this.transform, true);
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }
        // Asks the current plugin to fill in the shared building info, broadcasting an empty
        // table.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
        m_help_info = (LevelHelpInfo)map["help_info"];
        string resource_name = (string)map["resource_name"];
        ResourceBuildingBrief resource_build_brief = (ResourceBuildingBrief)map["resource_build_brief"];
        // Production figures are comma-formatted and then wrapped in the long escape label.
        // Capacity gets only the comma formatting.
        m_ui_container["self_pro_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_self_production));
        m_ui_container["total_pro_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_total_production));
        m_ui_container["total_cap_lb"].text = Util.LongValueToCommaString(resource_build_brief.m_total_capacity);
        m_ui_container["self_pro_title"].text = DocmData.GetEscLabel(PARAM_ID.RESOURCE_SELF_PRO, resource_name);
        m_ui_container["total_pro_title"].text = DocmData.GetEscLabel(PARAM_ID.RESOURCE_TOTAL_PRO, resource_name);
        m_ui_container["total_cap_title"].text = DocmData.GetEscLabel(PARAM_ID.RESOURCE_TOTAL_CAP, resource_name);

        // When m_is_upkeep is false, the no-upkeep panel is chosen and upkeep_lb keeps whatever
        // text it last had.
        if (resource_build_brief.m_is_upkeep)
        {
            m_upkeep_tab_group.SetTab(m_ui_container["upkeep_status"].transform);
            m_ui_container["upkeep_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_upkeep));
        }
        else
        {
            m_upkeep_tab_group.SetTab(m_ui_container["no_upkeep_status"].transform);
        }
        var function_type = (BUILD_TYPE)map["function_type"];


        // Only the food set also changes the upkeep_status icon. Function types not listed here
        // change no icons.
        switch (function_type)
        {
            case BUILD_TYPE.FARM:
                this.SetFoodIcon();
                break;
            case BUILD_TYPE.LUMBER:
                this.SetWoodIcon();
                break;
            case BUILD_TYPE.STONE_MINE:
                this.SetStoneIcon();
                break;
            case BUILD_TYPE.ORE:
                this.SetOreIcon();
                break;
        }

        m_camera_view.UpdateView(true, false, true);

        yield return false;
    }
    /// <summary>
    /// Repeats the figure and upkeep updates from view_open for a data refresh. Titles, icons and
    /// help info stay as they were set on open.
    /// </summary>
    void view_refresh_data(Hashtable map)
    {
        ResourceBuildingBrief resource_build_brief = (ResourceBuildingBrief)map["resource_build_brief"];
        m_ui_container["self_pro_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_self_production));
        m_ui_container["total_pro_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_total_production));
        m_ui_container["total_cap_lb"].text = Util.LongValueToCommaString(resource_build_brief.m_total_capacity);

        if (resource_build_brief.m_is_upkeep)
        {
            m_upkeep_tab_group.SetTab(m_ui_container["upkeep_status"].transform);
            m_ui_container["upkeep_lb"].text = DocmData.GetEscLabel(PARAM_ID.LONG_ESC_LABEL, Util.LongValueToCommaString(resource_build_brief.m_upkeep));
        }
        else
        {
            m_upkeep_tab_group.SetTab(m_ui_container["no_upkeep_status"].transform);
        }
    }

    void SetBuildHelpDesc()
    {
        // Sets the help text and then resizes its background to fit it.
        m_ui_container["help_info_content_root"]["build_help_desc"].text = m_help_info.m_content;
        UiUtil.SetBackgroundHeight(m_ui_container["help_info_content_root"]["build_help_desc"].transform,
            m_ui_container["help_info_content_root"]["build_help_bg"].transform, 20, 0);
        // The measured height of the whole help block drives the layout. With a height of 120, the
        // scroll view moves to its default y minus 120. Its bottom_right child moves to its
        // default plus 120. Because that child lives in the scroll view's local space, the two
        // shifts cancel for it, so the view's top moves down while its bottom-right corner stays
        // where it was.
        Bounds total_bonus_desc_bound = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["help_info_content_root"].transform);
        float build_help_bound_size_y = total_bonus_desc_bound.size.y;
        var resource_build_scroll_view_pos = m_ui_container["resource_build_scroll_view"].transform.localPosition;
        resource_build_scroll_view_pos.y = m_resource_build_scroll_view_default_pos.y - build_help_bound_size_y;
        m_ui_container["resource_build_scroll_view"].transform.localPosition = resource_build_scroll_view_pos;
        m_ui_container["resource_build_scroll_view"]["bottom_right"].transform.localPosition =
            m_resource_build_scroll_view_bottom_right_default_pos + new Vector3(0, build_help_bound_size_y, 0);
    }

    void SetFoodIcon()
    {
        m_ui_container["self_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 87);
        m_ui_container["total_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 2);
        m_ui_container["total_cap"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 3);
        m_ui_container["upkeep_status"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 1);
    }

    void SetWoodIcon()
    {
        m_ui_container["self_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 88);
        m_ui_container["total_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 4);
        m_ui_container["total_cap"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 5);
    }

    void SetStoneIcon()
    {
        m_ui_container["self_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 89);
        m_ui_container["total_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 8);
        m_ui_container["total_cap"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 9);
    }

    void SetOreIcon()
    {
        m_ui_container["self_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, 90);
        m_ui_container["total_pro"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 6);
        m_ui_container["total_cap"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.TEXT_BOX_ICON, 7);
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Turns clicks off for the whole window, then re-enables the one collider SetClickable
        // returns, if there is one.
        var max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        // With no tween, the root is hidden at once instead of being animated out.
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
}
