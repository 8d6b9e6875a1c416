/*
 * Renders the Forge building's main page from the parameters its controller sends, using the
 * status value to choose between a base tab and an inlay tab. view_init must run first, because it
 * prepares the widget container, the tween, the tab groups and the scroll view that every other
 * method uses. While an equipment forge is running, UpdateForgeMainPage is invoked once a second
 * to redraw the progress bar from m_forging_action and the game clock. When the time is up, it
 * asks the controller for a fresh main page.
 */
using UnityEngine;
using System.Collections;

/*
 * 实现锻造场景设计
 */
public class ForgeView : BuildingBaseView
{
    private UIPlayTween m_play_tween;

    private TabGroup m_forge_tab_group = new TabGroup();
    private TabGroup m_forge_main_tab_group = new TabGroup();
    private CameraView m_forge_base_info_scroll_view = new CameraView();
    /// <summary>
    /// Whether an equipment forge is running, taken from the parameters on each base-tab draw; the
    /// per-second update only redraws while this is true.
    /// </summary>
    private bool m_is_forging = false;
    /// <summary>
    /// Forge action being timed; its end time, total cost, help fields and equipment param drive
    /// the progress bar and the label.
    /// </summary>
    private ActionDetail m_forging_action = new ActionDetail();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_tab_group.AddTab(m_ui_container["forge_main_page"].transform);
        m_forge_main_tab_group.AddTab(m_ui_container["base_status_root"].transform);
        m_forge_main_tab_group.AddTab(m_ui_container["inlay_status_root"].transform);
        m_forge_base_info_scroll_view.Init(m_ui_container["forge_base_info_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }

    /// <summary>
    /// Widget names registered with the container in view_init so they can be looked up by name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]
    {
        "split_bg", "forge_main_page", "progress_bar", "forging_equip_info_root", "split_lb", "top_left_pos"
    };

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetForgeMainPage(hash_param);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider box_collider = UiUtil.SetClickable(transform, false);
        if (box_collider != null)
        {
            box_collider.enabled = true;
        }

        // The reverse tween plays when one exists; otherwise the root is hidden directly.
        if (m_play_tween)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    public void view_forge_main_page(Hashtable hash_param)
    {
        SetForgeMainPage(hash_param);
    }

    private void SetForgeMainPage(Hashtable hash_param)
    {
        // Stops any running timer first, because a redraw may land on a tab with no forge in
        // progress; the base tab restarts the timer when it is needed.
        CancelInvoke("UpdateForgeMainPage");
        m_forge_tab_group.SetTab("forge_main_page");

        // reset view view_set_building_info
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());

        // forge view rendering
        int status = (int)hash_param["status"];
        // Status 0 draws the base tab and 1 draws the inlay tab; any other value leaves the tab
        // contents as they were and only updates the scroll view.
        switch (status)
        {
            case 0: SetForgeBaseInfoScrollView(hash_param); break;
            case 1: SetForgeInlayScrollView(hash_param); break;
        }

        // update view area and refresh the scrollview area
        m_forge_base_info_scroll_view.UpdateView(true);
    }

    /// <summary>
    /// Called each second by InvokeRepeating. It stops itself when the page or the forging root is
    /// hidden. When the remaining time reaches 0, it stops and asks the controller to resend the
    /// main page, so the finished state is drawn from fresh data.
    /// </summary>
    private void UpdateForgeMainPage()
    {
        if (!m_ui_container["forge_main_page"].active || !m_ui_container["forging_equip_info_root"].active)
        {
            CancelInvoke("UpdateForgeMainPage");
            return;
        }

        if (m_is_forging)
        {
            long remaining_time = m_forging_action.m_time_end - TimerManager.GameTime();
            if (remaining_time <= 0)
            {
                CancelInvoke("UpdateForgeMainPage");
                MsgManager.Broadcast(MsgHelper.Action("Forge", "action_forge_main_page"), new Hashtable());
                return;
            }

            SetForgingProgressBar();
        }
    }

    public void view_back_btn(Hashtable hash_param)
    {

    }

    private void SetForgeBaseInfoScrollView(Hashtable hash_param)
    {
        m_forge_main_tab_group.SetTab(m_ui_container["base_status_root"].transform);

        m_ui_container["base_grid"]["forge_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 83);
        m_ui_container["base_grid"]["store_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 109);
        m_ui_container["base_grid"]["compose_matter_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 84);
        m_ui_container["split_lb"].text = DocmData.GetLabel(493091);

        // The forging flag decides which root sits at the top-left anchor: the building info when
        // idle, the forging info when busy. The scroll view's top-left follows the anchor in both
        // cases.
        m_is_forging = (bool)hash_param["is_forging"];
        if (!m_is_forging)
        {
            m_ui_container["forge_main_page"]["forging_equip_info_root"].active = false;
            UiUtil.SetWidgetUpDown(
                m_ui_container["forge_main_page"]["building_info_root"].transform,
                m_ui_container["top_left_pos"].transform, isForceCalcullateAfterAdd: true);
            m_ui_container["forge_base_info_scroll_view"]["top_left"].transform.position = m_ui_container["top_left_pos"].transform.position;
        }
        else
        {
            m_ui_container["forge_main_page"]["forging_equip_info_root"].active = true;
            UiUtil.SetWidgetUpDown(m_ui_container["forge_main_page"]["forging_equip_info_root"].transform,
                m_ui_container["top_left_pos"].transform, isForceCalcullateAfterAdd: true);
            m_ui_container["forge_base_info_scroll_view"]["top_left"].transform.position = m_ui_container["top_left_pos"].transform.position;

            m_forging_action = (ActionDetail)hash_param["forging_action"];
            SetForgingInfoRoot();

            // forging progress bar
            CancelInvoke("UpdateForgeMainPage");
            // Cancelling before starting keeps repeated redraws from stacking timers. The first
            // tick comes one second later, and SetForgingInfoRoot has already drawn the current
            // value.
            InvokeRepeating("UpdateForgeMainPage", 1f, 1f);
        }
        // update view area and refresh the scrollview area
        m_forge_base_info_scroll_view.UpdateView(true);

        //scroll_num_desc
        int scrolls_num = (int)hash_param["scrolls_num"];
        m_ui_container["base_grid"]["scroll_num_desc"].text = scrolls_num.ToString();
        // Shown only when there is at least one scroll and the FORGE_SCROLL_NUM config flag is on.
        m_ui_container["base_grid"]["scroll_num_desc"].active =
            scrolls_num > 0 && ConfigUtil.GetBoolField(ConfigType.FORGE_SCROLL_NUM) ? true : false;

        // Resizes the background to fit the label. It first shrinks the background to width 5 so
        // its old width does not inflate the measured bounds, then sets it to the measured width
        // plus 5; for example, bounds 40 wide give a width of 45.
        float bg_y = m_ui_container["base_grid"]["scroll_num_desc"]["bg"].tex_size.y;
        m_ui_container["base_grid"]["scroll_num_desc"]["bg"].tex_size = new Vector2(5, bg_y);
        var desc_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["base_grid"]["scroll_num_desc"].transform);
        m_ui_container["base_grid"]["scroll_num_desc"]["bg"].tex_size = new Vector2(desc_bounds.size.x + 5, bg_y);
    }

    private void SetForgeInlayScrollView(Hashtable hash_param)
    {
        // The inlay tab never shows forging info, so here the building info always takes the
        // top-left anchor.
        m_forge_main_tab_group.SetTab(m_ui_container["inlay_status_root"].transform);

        m_ui_container["inlay_grid"]["inventory_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 126);
        m_ui_container["inlay_grid"]["materials_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 127);
        m_ui_container["inlay_grid"]["cystals_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 128);
        m_ui_container["split_lb"].text = DocmData.GetLabel(493092);

        m_ui_container["forge_main_page"]["forging_equip_info_root"].active = false;
        UiUtil.SetWidgetUpDown(
            m_ui_container["forge_main_page"]["building_info_root"].transform,
            m_ui_container["top_left_pos"].transform, isForceCalcullateAfterAdd: true);
        m_ui_container["forge_base_info_scroll_view"]["top_left"].transform.position = m_ui_container["top_left_pos"].transform.position;

        // update view area and refresh the scrollview area
        m_forge_base_info_scroll_view.UpdateView(true);
    }

    private void SetForgingInfoRoot()
    {
        // The action's param holds the equipment game id, and the icon comes from the player's
        // equipment record for that id.
        ActionParamEquip action_param = (ActionParamEquip)m_forging_action.m_param;
        GameEquipment equip = EquipmentModel.GetGameEquipment(action_param.m_game_id);
        m_ui_container["forge_main_page"]["forging_equip_info_root"]["equip_icon"].icon = equip.m_baisc.m_icon_name;

        SetForgingProgressBar();
    }

    /// <summary>
    /// Redraws the bar from the time left, with negative values clamped to 0. One of three states
    /// is shown, each with its own fill sprite: free when the free instant time covers what is
    /// left, help when the player is in an alliance and the action has no help total and no source
    /// alliance, and speed up otherwise.
    /// </summary>
    private void SetForgingProgressBar()
    {
        // forging progress bar
        long remaining_time = m_forging_action.m_time_end - TimerManager.GameTime();
        if (remaining_time < 0)
        {
            remaining_time = 0;
        }

        int free_time = DataUtil.GetFreeInstantTime();
        if (free_time >= remaining_time)
        {
            m_ui_container["forging_equip_info_root"]["speed_up_status"].active = false;
            m_ui_container["forging_equip_info_root"]["free_status"].active = true;
            m_ui_container["forging_equip_info_root"]["help_status"].active = false;
            m_ui_container["forging_equip_info_root"]["forging_progress_bar"]["fg_sp"].icon = DataUtil.GetIconName(215, 0);
        }
        else if (AllianceModel.HasJoin() && m_forging_action.m_total_can_help == 0 && m_forging_action.m_source_alliance_id == 0)
        {
            m_ui_container["forging_equip_info_root"]["forging_progress_bar"]["fg_sp"].icon = DataUtil.GetIconName(215, 1);
            m_ui_container["forging_equip_info_root"]["speed_up_status"].active = false;
            m_ui_container["forging_equip_info_root"]["free_status"].active = false;
            m_ui_container["forging_equip_info_root"]["help_status"].active = true;
        }
        else
        {
            m_ui_container["forging_equip_info_root"]["forging_progress_bar"]["fg_sp"].icon = DataUtil.GetIconName(215, 2);
            m_ui_container["forging_equip_info_root"]["speed_up_status"].active = true;
            m_ui_container["forging_equip_info_root"]["free_status"].active = false;
            m_ui_container["forging_equip_info_root"]["help_status"].active = false;
        }
        // Fill is the elapsed share of the total time; for example, a cost of 600 s with 150 s
        // left gives 450 / 600 = 0.75.
        m_ui_container["forging_equip_info_root"]["forging_progress_bar"].sliderValue = (float)(m_forging_action.m_time_cost - remaining_time) / (float)m_forging_action.m_time_cost;
        m_ui_container["forging_equip_info_root"]["forging_progress_bar"]["desc"].text = Util.SecToDHMS(remaining_time);

        ActionParamEquip action_param = (ActionParamEquip)m_forging_action.m_param;
        string equip_name = string.Empty;
        DocmBaseData.Equipment equipMeta = default(DocmBaseData.Equipment);
        // When the equipment metadata is missing, the label falls back to a text containing the
        // id, so it is never blank.
        if (DocmData.TryEquipmentById(action_param.m_game_id, ref equipMeta))
        {
            equip_name = equipMeta.name;
        }
        else
        {
            equip_name = "equip name : " + action_param.m_game_id + " not exist";
        }
        m_ui_container["forging_equip_info_root"]["forging_progress_bar"]["action_desc"].text =
            DocmData.GetEscLabel(10056, equip_name);
    }
}
