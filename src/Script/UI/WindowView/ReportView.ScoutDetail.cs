/*
 * Builds each section of a scout report, plus the reward and hero-versus-monster sections of
 * battle reports, inside ReportView. Every Set method follows the same path: it takes a template
 * transform from m_item_pool by name, appends it to m_need_trans_list, activates it, and fills its
 * child widgets through m_ui_container lookups. List sections then create one row per data entry
 * with ObjInstantian, and each method ends with CalChildTransPos on its section. The data comes
 * from fields shared across the partial class: m_report_detail, m_report_param_scout and the hero
 * attack, dispatch and tribe battle params. m_need_trans_list grows in the order the caller
 * invokes these methods.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public partial class ReportView : WindowBaseView
{
    /// <summary>
    /// 侦察报告 资源
    /// </summary>
    void SetScoutResourceInfoItem()
    {
        Transform ceshi_trans = null;
        // The pooled transform is the key for every m_ui_container lookup below, so each child
        // widget is found by name under this section.
        ceshi_trans = m_item_pool.AddItem("scout_resource_info_item");
        // Appended to the shared list, so this section follows any sections added by earlier calls
        // in the same build.
        m_need_trans_list.Add(ceshi_trans);
        NGUITools.SetActive(ceshi_trans.gameObject, true);
        // The five labels read m_resource_list at fixed positions 0 through 4, so the list must
        // hold at least five entries or the indexing throws. Each m_own is formatted by
        // Util.LongValueToString with 1 as its second argument.
        m_ui_container[ceshi_trans]["scout_gold_Label"].text = Util.LongValueToString(m_report_param_scout.m_resource_list[0].m_own, 1);
        m_ui_container[ceshi_trans]["scout_food_Label"].text = Util.LongValueToString(m_report_param_scout.m_resource_list[1].m_own, 1);
        m_ui_container[ceshi_trans]["scout_wood_Label"].text = Util.LongValueToString(m_report_param_scout.m_resource_list[2].m_own, 1);
        m_ui_container[ceshi_trans]["scout_rock_Label"].text = Util.LongValueToString(m_report_param_scout.m_resource_list[3].m_own, 1);
        m_ui_container[ceshi_trans]["scout_roal_Label"].text = Util.LongValueToString(m_report_param_scout.m_resource_list[4].m_own, 1);
        // Called after every label is filled, so it works from the finished section.
        CalChildTransPos(ceshi_trans);
    }



    /// <summary>
    /// 侦察报告 建筑
    /// </summary>
    void SetScoutBuildingInfoItem()
    {
        Transform build_trans = null;
        build_trans = m_item_pool.AddItem("scout_building_item");
        m_need_trans_list.Add(build_trans);
        NGUITools.SetActive(build_trans.gameObject, true);
        // The section title comes from the label table, and it is the only text that differs from
        // the research and hero buff sections, which reuse this same template.
        m_ui_container[build_trans]["building_lv_title_lb"].text = DocmData.GetLabel(38035);
        //计算图标的位置和滚动条长度	
        float item_change_height = (float)36;
        // One row per building; an empty list gives zero rows and an empty loop.
        int m_item_num = m_report_param_scout.m_building_list.Count;
        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        Transform m_item_trans = m_ui_container[build_trans]["scout_item"].transform;
        Transform m_grid_trans = m_ui_container[build_trans]["scout_item_list"].transform;
        // Init gets the scout_item_list container, a step of 36, 1f and 1. The troop grids pass
        // 220, 160 and 4 in the same slots.
        m_pre_obj_instant.Init(m_grid_trans, item_change_height, 1f, 1, false);
        // Instantiate fills m_item_trans_list by ref. The loop below indexes it with the same i as
        // the building list, so it relies on getting back one transform per building.
        m_pre_obj_instant.Instantiate(m_item_num, ref m_item_trans_list, true);
        for (int i = 0; i < m_report_param_scout.m_building_list.Count; i++)
        {
            // Each clone gets its index in its name, for example build_item_info0 and
            // build_item_info1.
            m_item_trans_list[i].name = "build_item_info" + i;
            //以父对象的缩放值 为子对象的缩放值
            m_item_trans_list[i].localScale = Vector3.one;
            Transform item_info_trans = m_item_trans_list[i];
            // The building's m_name and m_extra_str are joined with & into one argument for label
            // 36. For example, a name "Farm" with extra "5" passes "Farm&5".
            m_ui_container[item_info_trans]["info_desc_lb"].text = DocmData.GetEscLabel(36, m_report_param_scout.m_building_list[i].m_name + "&" + m_report_param_scout.m_building_list[i].m_extra_str);
        }
        // Hidden whatever the building count, so an empty list shows no empty-state text in this
        // section.
        m_ui_container[build_trans]["no_building_desc"].active = false;
        // Runs only after the rows exist, so whatever it derives from scout_item_list for bg_top
        // already includes them.
        UiUtil.SetBackgroundHeight(m_ui_container[build_trans]["scout_item_list"].transform, m_ui_container[build_trans]["bg_top"].transform, 20);
        // Relates title_info and info_root with 17. The reinforcement grid makes the same call
        // with 12.
        UiUtil.SetWidgetUpDown(m_ui_container[build_trans]["title_info"].transform, m_ui_container[build_trans]["info_root"].transform, 17);
        CalChildTransPos(build_trans);
    }
    /// <summary>
    /// 侦察报告 侦察等级描述
    /// </summary>
    void SetScoutDescItem()
    {
        Transform level_trans = null;
        level_trans = m_item_pool.AddItem("scout_level_info");
        m_need_trans_list.Add(level_trans);
        NGUITools.SetActive(level_trans.gameObject, true);
        // Both conditions must hold to pick label 38470. For example, type 16 with target id 0
        // picks 38470, while type 16 with target id 42 falls through to 38109, as does any other
        // type.
        if (m_report_detail.m_type == 16 && m_report_detail.m_target_user_id <= 0)
        {
            m_ui_container[level_trans]["scout_desc"].text = DocmData.GetLabel(38470);
        }
        else
        {
            m_ui_container[level_trans]["scout_desc"].text = DocmData.GetLabel(38109);
        }
        CalChildTransPos(level_trans);
    }
    /// <summary>
    /// 侦察报告 研究
    /// </summary>
    void SetScoutResearchInfoItem()
    {
        Transform build_trans = null;
        build_trans = m_item_pool.AddItem("scout_building_item");
        m_need_trans_list.Add(build_trans);
        NGUITools.SetActive(build_trans.gameObject, true);
        // Reuses the building template and changes only the title label and the row data.
        m_ui_container[build_trans]["building_lv_title_lb"].text = DocmData.GetLabel(38061);
        //计算图标的位置和滚动条长度	
        float item_change_height = (float)36;
        int m_item_num = m_report_param_scout.m_research_list.Count;
        // Cleared before the rows are built and never restored, so zero research entries leave the
        // list empty with no message.
        m_ui_container[build_trans]["no_building_desc"].active = false;

        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        Transform m_item_trans = m_ui_container[build_trans]["scout_item"].transform;
        Transform m_grid_trans = m_ui_container[build_trans]["scout_item_list"].transform;
        // The arguments are identical to the building list, so rows use the same step of 36.
        m_pre_obj_instant.Init(m_grid_trans, item_change_height, 1f, 1, false);
        m_pre_obj_instant.Instantiate(m_item_num, ref m_item_trans_list, true);
        for (int i = 0; i < m_report_param_scout.m_research_list.Count; i++)
        {
            // Rows are named research_item_info plus their index, which keeps them apart from
            // building rows in other sections.
            m_item_trans_list[i].name = "research_item_info" + i;
            //以父对象的缩放值 为子对象的缩放值
            m_item_trans_list[i].localScale = Vector3.one;
            Transform item_info_trans = m_item_trans_list[i];
            // The research name and level are joined with & into one argument for label 36. For
            // example, "Mining" at level 3 passes "Mining&3".
            m_ui_container[item_info_trans]["info_desc_lb"].text = DocmData.GetEscLabel(36, m_report_param_scout.m_research_list[i].m_name + "&" + m_report_param_scout.m_research_list[i].m_level);
        }
        // Placed after the loop so the background is sized with the research rows already in
        // place.
        UiUtil.SetBackgroundHeight(m_ui_container[build_trans]["scout_item_list"].transform, m_ui_container[build_trans]["bg_top"].transform, 20);
        UiUtil.SetWidgetUpDown(m_ui_container[build_trans]["title_info"].transform, m_ui_container[build_trans]["info_root"].transform, 17);
        CalChildTransPos(build_trans);
    }

    /// <summary>
    /// 侦察报告 城防军
    /// </summary>
    void SetScoutDefendsInfoItem()
    {
        Transform defend_info_trans = null;
        Transform item_info_trans = null;
        defend_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(defend_info_trans);
        NGUITools.SetActive(defend_info_trans.gameObject, true);
        // Label 38032 is the same title that the rough wall view below uses, so both views of the
        // city wall share a heading.
        m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38032);

        Transform reinforce_list_grid_trans = m_ui_container[defend_info_trans]["army_list_troops_info"].transform;
        float item_change_width = (float)220;
        float item_change_height = (float)160;
        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        // Init gets the arm_troops_list_item transform with steps of 220 and 160 and 4 in the
        // count slot, the layout shared by all troop grids here.
        m_pre_obj_instant.Init(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, item_change_width, item_change_height, 4, false);
        // Clones are made before the empty check, so a zero count simply creates no rows.
        m_pre_obj_instant.Instantiate(m_report_param_scout.m_target_citywall_list.Count, ref m_item_trans_list, true);

        // Zero wall entries switches the section to its empty state and writes text 38302. The
        // background and title adjustment calls are skipped entirely in this case.
        if (m_report_param_scout.m_target_citywall_list.Count <= 0)
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = true;
            m_ui_container[defend_info_trans]["have_troop_status"].active = false;
            m_ui_container[defend_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38302);
        }
        else
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = false;
            m_ui_container[defend_info_trans]["have_troop_status"].active = true;
            // Sorts the report's own list in place, so any later reader of m_target_citywall_list
            // sees this order. The key tier*1000 - display_order is compared y-to-x, which gives
            // descending order. For example, tier 3 order 2 gives 2998 and comes before tier 3
            // order 5 at 2995, which comes before tier 2 order 1 at 1999. Higher tiers stay ahead
            // only while display_order stays below 1000.
            m_report_param_scout.m_target_citywall_list.Sort((TroopSize x, TroopSize y) =>
            {
                return (y.m_tier * 1000 - y.m_display_order).CompareTo(x.m_tier * 1000 - x.m_display_order);
            });
            for (int i = 0; i < m_report_param_scout.m_target_citywall_list.Count; i++)
            {
                // The sorted position i names the row, so row 0 always holds the highest sort key.
                m_item_trans_list[i].name = "defend_list_troops_info" + i;
                //以父对象的缩放值 为子对象的缩放值
                m_item_trans_list[i].localScale = Vector3.one;
                item_info_trans = m_item_trans_list[i];
                // Wall rows take background icon 45 from the small texture set, while army and
                // reinforcement rows use 64.
                m_ui_container[item_info_trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 45);
                m_ui_container[item_info_trans]["troop_icon"].icon = m_report_param_scout.m_target_citywall_list[i].m_icon_name;
                CityWallBrief wall_brief;
                TroopSize troop = m_report_param_scout.m_target_citywall_list[i];
                // The tier shown on the type badge comes from CityWallModel's brief for this troop
                // id. The sort above used the TroopSize m_tier instead.
                wall_brief = CityWallModel.GetCityWallBrief(troop.m_id);
                // The category is fixed to TROOP_CITYWALL here rather than read from the entry.
                UiUtil.SetTroopType(m_ui_container[item_info_trans]["troop_type_icon"], (int)ETroopType.TROOP_CITYWALL, wall_brief.m_tier, m_ui_container[item_info_trans]["gem_root"].transform);
                // m_show_citywall_type sets how much of the count is revealed. 1 blanks the label,
                // 2 uses GetTroopNumDesc, and 3 writes the full number through
                // LongValueToCommaString. Any other value leaves the label text as it was.
                switch (m_report_param_scout.m_show_citywall_type)
                {
                    case 1:
                        m_ui_container[item_info_trans]["item_num_desc"].text = string.Empty;
                        break;
                    case 2:
                        m_ui_container[item_info_trans]["item_num_desc"].text = DataUtil.GetTroopNumDesc(m_report_param_scout.m_target_citywall_list[i].m_num);
                        break;
                    case 3:
                        m_ui_container[item_info_trans]["item_num_desc"].text = m_report_param_scout.m_target_citywall_list[i].m_num.LongValueToCommaString();
                        break;
                    default:
                        break;
                }
            }
            // Only the populated branch sizes the background and title, after all rows are filled.
            UiUtil.SetBackgroundHeight(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, m_ui_container[defend_info_trans]["bg_top"].transform, 20);
            UiUtil.SetWidgetUpDown(m_ui_container[defend_info_trans]["scout_title_info"].transform, m_ui_container[defend_info_trans]["info_root"].transform, 17);
        }
        // Runs for both the empty and populated states.
        CalChildTransPos(defend_info_trans);
    }

    /// <summary>
    /// Shows the city wall defense only as a total. It hides the troop grid, shows no_troop_desc
    /// and keeps no_troop_status on in both branches, so no per-troop rows are ever built here.
    /// </summary>
    void SetScoutDefendsRough()
    {
        Transform defend_info_trans = null;
        defend_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(defend_info_trans);
        NGUITools.SetActive(defend_info_trans.gameObject, true);
        m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38032);

        // Disabling the grid container keeps the rows hidden; the single description label carries
        // all the information.
        m_ui_container[defend_info_trans]["army_list_troops_info"].active = false;
        m_ui_container[defend_info_trans]["no_troop_desc"].active = true;
        if (m_report_param_scout.m_target_citywall_list.Count > 0)
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = true;
            m_ui_container[defend_info_trans]["have_troop_status"].active = false;
            // ReportModel.GetTroopSum folds the wall list into one int. GetTroopNumDesc formats
            // that total, which then becomes the argument of label 33139.
            int troop_sum = ReportModel.GetTroopSum(m_report_param_scout.m_target_citywall_list);
            m_ui_container[defend_info_trans]["no_troop_desc"].text = DocmData.GetEscLabel(33139, DataUtil.GetTroopNumDesc(troop_sum));
        }
        else
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = true;
            m_ui_container[defend_info_trans]["have_troop_status"].active = false;
            // The empty text matches the detailed wall view's empty text, 38302.
            m_ui_container[defend_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38302);
        }
        CalChildTransPos(defend_info_trans);
    }

    /// <summary>
    /// Summarises the target's army as one total instead of a grid. The title depends on whether
    /// the report type is MT_SCOUT_DRAGON_2_ALL.
    /// </summary>
    void SetScoutArmyRough()
    {
        Transform army_info_trans = null;
        army_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(army_info_trans);
        NGUITools.SetActive(army_info_trans.gameObject, true);
        // The report type is compared as an int cast of EssageLogType, because
        // m_report_detail.m_type is compared as a number elsewhere in this class.
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_DRAGON_2_ALL)
        {
            m_ui_container[army_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38418);
        }
        else
        {
            m_ui_container[army_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);
        }
        m_ui_container[army_info_trans]["army_list_troops_info"].active = false;
        m_ui_container[army_info_trans]["no_troop_desc"].active = true;
        if (m_report_param_scout.m_target_troop_list.Count > 0)
        {
            // The army total uses label 33140, while the wall total uses 33139.
            int troop_sum = ReportModel.GetTroopSum(m_report_param_scout.m_target_troop_list);
            m_ui_container[army_info_trans]["no_troop_desc"].text = DocmData.GetEscLabel(33140, DataUtil.GetTroopNumDesc(troop_sum));
            m_ui_container[army_info_trans]["no_troop_status"].active = true;
            m_ui_container[army_info_trans]["have_troop_status"].active = false;
        }
        else
        {
            // Zero target troops shows label 38303, the same empty text as the detailed army grid.
            m_ui_container[army_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38303);
            m_ui_container[army_info_trans]["no_troop_status"].active = true;
            m_ui_container[army_info_trans]["have_troop_status"].active = false;
        }
        CalChildTransPos(army_info_trans);
    }

    /// <summary>
    /// The same total-only layout as the army summary, but the count comes from
    /// m_reinforce_troop_list.
    /// </summary>
    void SetScoutReinforceRough()
    {
        Transform army_info_trans = null;
        army_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(army_info_trans);
        NGUITools.SetActive(army_info_trans.gameObject, true);
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_DRAGON_2_ALL)
        {
            m_ui_container[army_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38418);
        }
        else
        {
            m_ui_container[army_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);
        }
        m_ui_container[army_info_trans]["army_list_troops_info"].active = false;
        m_ui_container[army_info_trans]["no_troop_desc"].active = true;
        if (m_report_param_scout.m_reinforce_troop_list.Count > 0)
        {
            // The reinforcement total is formatted like the army total and uses the same label,
            // 33140.
            int troop_sum = ReportModel.GetTroopSum(m_report_param_scout.m_reinforce_troop_list);
            m_ui_container[army_info_trans]["no_troop_desc"].text = DocmData.GetEscLabel(33140, DataUtil.GetTroopNumDesc(troop_sum));
            m_ui_container[army_info_trans]["no_troop_status"].active = true;
            m_ui_container[army_info_trans]["have_troop_status"].active = false;
        }
        else
        {
            // The empty text here is 38303, while the detailed reinforcement grid uses 38304 for
            // an empty list.
            m_ui_container[army_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38303);
            m_ui_container[army_info_trans]["no_troop_status"].active = true;
            m_ui_container[army_info_trans]["have_troop_status"].active = false;
        }
        CalChildTransPos(army_info_trans);
    }


    /// <summary>
    /// 侦察报告 侦察部队
    /// </summary>
    void SetScoutArmyInfoItemContent()
    {
        Transform defend_info_trans = null;
        Transform item_info_trans = null;
        defend_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(defend_info_trans);
        NGUITools.SetActive(defend_info_trans.gameObject, true);
        // MT_SCOUT_DRAGON_2_ALL selects title 38418; every other report type gets 38011.
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_DRAGON_2_ALL)
        {
            m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38418);
        }
        else
        {
            m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);
        }
        Transform reinforce_list_grid_trans = m_ui_container[defend_info_trans]["army_list_troops_info"].transform;
        float item_change_width = (float)220;
        float item_change_height = (float)160;
        float start_x = reinforce_list_grid_trans.localPosition.x;
        float start_y = reinforce_list_grid_trans.localPosition.y;

        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        m_pre_obj_instant.Init(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, item_change_width, item_change_height, 4, false);
        // Assignment copies only the list reference, so m_item_list and m_target_troop_list refer
        // to the same list object.
        List<TroopSize> m_item_list = m_report_param_scout.m_target_troop_list;
        // The count is taken before sorting, and sorting does not change the count, so the clone
        // count matches the loop bound.
        m_pre_obj_instant.Instantiate(m_item_list.Count, ref m_item_trans_list, true);

        // Zero target troops shows text 38303 and skips sorting, the row loop and both layout
        // calls.
        if (m_item_list.Count <= 0)
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = true;
            m_ui_container[defend_info_trans]["have_troop_status"].active = false;
            m_ui_container[defend_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38303);
        }
        else
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = false;
            m_ui_container[defend_info_trans]["have_troop_status"].active = true;
            // The sort is passed the local variable by ref. If SortTroop sorts in place, the
            // report list changes too; if it assigns a new list, only the local changes. The loop
            // reads the local either way.
            DataUtil.SortTroop(ref m_item_list);
            for (int i = 0; i < m_item_list.Count; i++)
            {
                m_item_trans_list[i].name = "army_list_troops_info" + i;
                //以父对象的缩放值 为子对象的缩放值
                m_item_trans_list[i].localScale = Vector3.one;
                item_info_trans = m_item_trans_list[i];
                // Army rows use background icon 64, the same as reinforcement rows.
                m_ui_container[item_info_trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
                m_ui_container[item_info_trans]["troop_icon"].icon = m_item_list[i].m_icon_name;
                TroopSize troop = m_item_list[i];
                // The badge tier comes from TrainModel's brief for the troop id, while the
                // category comes straight from the TroopSize entry.
                TroopBrief troop_brief = TrainModel.GetTroopBriefSimpleById(troop.m_id);
                UiUtil.SetTroopType(m_ui_container[item_info_trans]["troop_type_icon"], m_item_list[i].m_category, troop_brief.m_tier, m_ui_container[item_info_trans]["gem_root"].transform);
                // m_show_troop_type follows the same 1, 2 and 3 scheme as the wall counts: blank,
                // GetTroopNumDesc, or the full comma-formatted number.
                switch (m_report_param_scout.m_show_troop_type)
                {
                    case 1:
                        m_ui_container[item_info_trans]["item_num_desc"].text = string.Empty;
                        break;
                    case 2:
                        m_ui_container[item_info_trans]["item_num_desc"].text = DataUtil.GetTroopNumDesc(m_item_list[i].m_num);
                        break;
                    case 3:
                        m_ui_container[item_info_trans]["item_num_desc"].text = m_item_list[i].m_num.LongValueToCommaString();
                        break;
                    default:
                        break;
                }
            }
            // Runs only when rows exist, so the empty state keeps its template sizes.
            UiUtil.SetBackgroundHeight(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, m_ui_container[defend_info_trans]["bg_top"].transform, 20);
            UiUtil.SetWidgetUpDown(m_ui_container[defend_info_trans]["scout_title_info"].transform, m_ui_container[defend_info_trans]["info_root"].transform, 17);
        }
        CalChildTransPos(defend_info_trans);
    }


    /// <summary>
    /// 增援
    /// </summary>
    void SetScoutReinforceInfoItem()
    {
        Transform defend_info_trans = null;
        Transform item_info_trans = null;
        defend_info_trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(defend_info_trans);
        NGUITools.SetActive(defend_info_trans.gameObject, true);
        // Only MT_SCOUT_OTHERS gets title 38011; every other report type shows 38232.
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_OTHERS)
        {
            m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);
        }
        else
        {
            m_ui_container[defend_info_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38232);
        }

        Transform reinforce_list_grid_trans = m_ui_container[defend_info_trans]["army_list_troops_info"].transform;
        float item_change_width = (float)220;
        float item_change_height = (float)160;
        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        m_pre_obj_instant.Init(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, item_change_width, item_change_height, 4, false);
        // The clone count comes from m_reinforce_troop_list, and the loop below iterates over that
        // same list.
        m_pre_obj_instant.Instantiate(m_report_param_scout.m_reinforce_troop_list.Count, ref m_item_trans_list, true);
        List<TroopSize> m_item_list = m_report_param_scout.m_target_troop_list;

        // An empty reinforcement list shows text 38304 and skips sorting and the layout calls.
        if (m_report_param_scout.m_reinforce_troop_list.Count <= 0)
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = true;
            m_ui_container[defend_info_trans]["have_troop_status"].active = false;
            m_ui_container[defend_info_trans]["no_troop_desc"].text = DocmData.GetLabel(38304);
        }
        else
        {
            m_ui_container[defend_info_trans]["no_troop_status"].active = false;
            m_ui_container[defend_info_trans]["have_troop_status"].active = true;
            // The sort is given the report field by ref, so any reordering or replacement it
            // performs applies to m_report_param_scout itself.
            DataUtil.SortTroop(ref m_report_param_scout.m_reinforce_troop_list);
            for (int i = 0; i < m_report_param_scout.m_reinforce_troop_list.Count; i++)
            {
                // Rows get the defend_list_troops_info prefix, the same prefix the wall grid uses.
                m_item_trans_list[i].name = "defend_list_troops_info" + i;
                //以父对象的缩放值 为子对象的缩放值
                m_item_trans_list[i].localScale = Vector3.one;
                item_info_trans = m_item_trans_list[i];
                m_ui_container[item_info_trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
                m_ui_container[item_info_trans]["troop_icon"].icon = m_report_param_scout.m_reinforce_troop_list[i].m_icon_name;

                // The badge tier is read straight from the entry's m_tier, with no model lookup
                // like the army and wall grids use.
                UiUtil.SetTroopType(m_ui_container[item_info_trans]["troop_type_icon"], m_report_param_scout.m_reinforce_troop_list[i].m_category, m_report_param_scout.m_reinforce_troop_list[i].m_tier, m_ui_container[item_info_trans]["gem_root"].transform);
                // m_show_reinforce_troop follows the same 1, 2 and 3 scheme as the other troop
                // counts; other values leave the label untouched.
                switch (m_report_param_scout.m_show_reinforce_troop)
                {
                    case 1:
                        m_ui_container[item_info_trans]["item_num_desc"].text = string.Empty;
                        break;
                    case 2:
                        m_ui_container[item_info_trans]["item_num_desc"].text = DataUtil.GetTroopNumDesc(m_report_param_scout.m_reinforce_troop_list[i].m_num);
                        break;
                    case 3:
                        m_ui_container[item_info_trans]["item_num_desc"].text = m_report_param_scout.m_reinforce_troop_list[i].m_num.LongValueToCommaString();
                        break;
                    default:
                        break;
                }
            }
            UiUtil.SetBackgroundHeight(m_ui_container[defend_info_trans]["arm_troops_list_item"].transform, m_ui_container[defend_info_trans]["bg_top"].transform, 20);
            // Uses 12 where the other troop grids pass 17 to the same call.
            UiUtil.SetWidgetUpDown(m_ui_container[defend_info_trans]["scout_title_info"].transform, m_ui_container[defend_info_trans]["info_root"].transform, 12);
        }
        CalChildTransPos(defend_info_trans);
    }

    /// <summary>
    /// 侦察报告 侦察骑士
    /// </summary>
    void SetKnightScoutItem()
    {
        Transform knight_trans = null;
        knight_trans = m_item_pool.AddItem("scout_knight_item");
        m_need_trans_list.Add(knight_trans);
        NGUITools.SetActive(knight_trans.gameObject, true);

        // MT_SCOUT_DRAGON_2_ALL selects title 38413; every other report type gets 38062.
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_DRAGON_2_ALL)
        {
            m_ui_container[knight_trans]["hero_knight_title_lb"].text = DocmData.GetLabel(38413);
        }
        else
        {
            m_ui_container[knight_trans]["hero_knight_title_lb"].text = DocmData.GetLabel(38062);
        }

        //计算图标的位置和滚动条长度	
        float item_change_width = 200;
        int m_item_num = m_report_param_scout.m_knight.Count;
        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        Transform m_item_trans = m_ui_container[knight_trans]["knight_item"].transform;
        Transform m_grid_trans = m_ui_container[knight_trans]["scout_tab_list"].transform;
        // The knight grid steps 200 by 188 with 4 in the count slot, a little narrower than the
        // 220 by 160 troop grids.
        m_pre_obj_instant.Init(m_grid_trans, item_change_width, 188, 4, false);
        m_pre_obj_instant.Instantiate(m_item_num, ref m_item_trans_list, true);

        // Zero knights shows no_knight_status and writes no text of its own, so that state shows
        // whatever the template holds.
        if (m_item_num <= 0)
        {
            m_ui_container[knight_trans]["no_knight_status"].active = true;
            m_ui_container[knight_trans]["have_knight_status"].active = false;
        }
        else
        {
            m_ui_container[knight_trans]["have_knight_status"].active = true;
            m_ui_container[knight_trans]["no_knight_status"].active = false;
            for (int i = 0; i < m_item_num; i++)
            {
                m_item_trans_list[i].name = "knight_item" + i;
                //以父对象的缩放值 为子对象的缩放值
                m_item_trans_list[i].localScale = Vector3.one;
                Transform item_info_trans = m_item_trans_list[i];
                // The icon and name are read directly from each knight entry, with no model
                // lookup.
                m_ui_container[item_info_trans]["knight_icon"].icon = m_report_param_scout.m_knight[i].m_icon_name;
                m_ui_container[item_info_trans]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
                m_ui_container[item_info_trans]["hero_knight_name_lb"].text = m_report_param_scout.m_knight[i].m_name;
                // The knight level is converted to a string and becomes the argument of label
                // 38194.
                m_ui_container[item_info_trans]["hero_knight_lv_desc"].text = DocmData.GetEscLabel(38194, m_report_param_scout.m_knight[i].m_level.ToString());
            }
        }
        // Runs in both branches and always uses have_knight_status as its second widget, even when
        // that widget has just been hidden.
        UiUtil.SetWidgetUpDown(m_ui_container[knight_trans]["title_info"].transform, m_ui_container[knight_trans]["have_knight_status"].transform, 2);
        CalChildTransPos(knight_trans);
    }

    /// <summary>
    /// 侦察报告 骑士技能
    /// </summary>
    void SetScoutHeroSkillBuff()
    {
        Transform build_trans = null;
        build_trans = m_item_pool.AddItem("scout_building_item");
        m_need_trans_list.Add(build_trans);
        NGUITools.SetActive(build_trans.gameObject, true);
        // The building template is reused a third time, with title 38063.
        m_ui_container[build_trans]["building_lv_title_lb"].text = DocmData.GetLabel(38063);
        //计算图标的位置和滚动条长度	
        float item_change_height = (float)36;
        int m_item_num = m_report_param_scout.m_buff_list.Count;
        // With no buffs, label 38305 goes into the template's empty-text label and the list
        // container is hidden, so no ObjInstantian is created.
        if (m_item_num <= 0)
        {
            m_ui_container[build_trans]["no_building_desc"].text = DocmData.GetLabel(38305);
            m_ui_container[build_trans]["scout_item_list"].active = false;
        }
        else
        {
            // The empty-text label is hidden only when there is at least one buff, unlike the
            // building section, which always hides it.
            m_ui_container[build_trans]["no_building_desc"].active = false;
            ObjInstantian m_pre_obj_instant = new ObjInstantian();
            List<Transform> m_item_trans_list = new List<Transform>();
            Transform m_item_trans = m_ui_container[build_trans]["scout_item"].transform;
            Transform m_grid_trans = m_ui_container[build_trans]["scout_item_list"].transform;
            m_pre_obj_instant.Init(m_grid_trans, item_change_height, 1f, 1, false);
            m_pre_obj_instant.Instantiate(m_item_num, ref m_item_trans_list, true);
            for (int i = 0; i < m_report_param_scout.m_buff_list.Count; i++)
            {
                // Rows are named Hero_item_info plus their index.
                m_item_trans_list[i].name = "Hero_item_info" + i;
                //以父对象的缩放值 为子对象的缩放值
                m_item_trans_list[i].localScale = Vector3.one;
                Transform item_info_trans = m_item_trans_list[i];
                // Each row shows the buff's m_name when m_show_dragon_type is 2 and also for every
                // other value.
                if (m_report_param_scout.m_show_dragon_type == 2)
                {
                    m_ui_container[item_info_trans]["info_desc_lb"].text = m_report_param_scout.m_buff_list[i].m_name;
                }
                else
                {
                    m_ui_container[item_info_trans]["info_desc_lb"].text = m_report_param_scout.m_buff_list[i].m_name;
                }
            }
            // The background and title are adjusted only when buffs exist, the same as in the
            // populated troop grids.
            UiUtil.SetBackgroundHeight(m_ui_container[build_trans]["scout_item_list"].transform, m_ui_container[build_trans]["bg_top"].transform, 20);
            UiUtil.SetWidgetUpDown(m_ui_container[build_trans]["title_info"].transform, m_ui_container[build_trans]["info_root"].transform, 17);
        }
        CalChildTransPos(build_trans);
    }

    /// <summary>
    /// 侦察报告 英雄属性
    /// </summary>
    void SetScoutHeroStatus()
    {
        Transform hero_trans = null;
        hero_trans = m_item_pool.AddItem("hero_info_item");
        m_need_trans_list.Add(hero_trans);
        NGUITools.SetActive(hero_trans.gameObject, true);
        // MT_SCOUT_DRAGON_2_ALL selects title 38417; every other report type gets 38300.
        if (m_report_detail.m_type == (int)EssageLogType.MT_SCOUT_DRAGON_2_ALL)
        {
            m_ui_container[hero_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38417);
        }
        else
        {
            m_ui_container[hero_trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38300);
        }
        // When there is a dragon, icon, name and level are filled and the empty text is hidden.
        // Otherwise the empty text 38301 is shown and the whole hero_item widget is hidden.
        if (m_report_param_scout.m_dragon.m_has_dragon == true)
        {
            m_ui_container[hero_trans]["item_icon"].icon = m_report_param_scout.m_dragon.m_icon_name;
            m_ui_container[hero_trans]["item_num_desc"].text = m_report_param_scout.m_dragon.m_name;
            // The dragon level is converted to a string and becomes the argument of label 28139.
            m_ui_container[hero_trans]["dragon_lv_desc"].text = DocmData.GetEscLabel(28139, m_report_param_scout.m_dragon.m_level.ToString());
            m_ui_container[hero_trans]["no_hero_desc"].active = false;
        }
        else
        {
            m_ui_container[hero_trans]["no_hero_desc"].text = DocmData.GetLabel(38301);
            m_ui_container[hero_trans]["no_hero_desc"].active = true;
            // Hiding hero_item also hides the icon and labels that the other branch fills.
            m_ui_container[hero_trans]["hero_item"].active = false;
        }
        CalChildTransPos(hero_trans);
    }

    /// <summary>
    /// 战报-奖励
    /// </summary>
    void SetHeroRewardInfo()
    {
        Transform build_trans = null;
        build_trans = m_item_pool.AddItem("tribe_battle_reward_info_item");
        m_need_trans_list.Add(build_trans);
        NGUITools.SetActive(build_trans.gameObject, true);
        m_ui_container[build_trans]["tribe_battle_title_lb"].text = DocmData.GetLabel(38215);
        //计算图标的位置和滚动条长度    
        float item_change_height = 94 ;
        List<Reward> m_reward_list = new List<Reward>();
        // Uses the first non-null reward list, checking hero attack, then dispatch, then tribe
        // battle. If all three are null, the empty list created just above stays, so no rows are
        // made.
        if (m_report_param_hero_attack.m_reward_list != null)
        {
            m_reward_list = m_report_param_hero_attack.m_reward_list;
        }
        else if (m_report_param_dispatch.m_reward_list != null)
        {
            m_reward_list = m_report_param_dispatch.m_reward_list;
        }
        else if (m_report_param_tribe_battle.m_reward_list != null)
        {
            m_reward_list = m_report_param_tribe_battle.m_reward_list;
        }
        // The clone count is taken after the choice above, so it matches whichever list was
        // picked.
        int m_item_num = m_reward_list.Count;
        ObjInstantian m_pre_obj_instant = new ObjInstantian();
        List<Transform> m_item_trans_list = new List<Transform>();
        Transform m_item_trans = m_ui_container[build_trans]["reward_item"].transform;
        Transform m_grid_trans = m_ui_container[build_trans]["reward_item_list"].transform;
        // Reward rows step 94, with 1f and 1 in the remaining slots.
        m_pre_obj_instant.Init(m_grid_trans, item_change_height, 1f, 1, false);
        m_pre_obj_instant.Instantiate(m_item_num, ref m_item_trans_list, true);
            
        for (int i = 0; i < m_reward_list.Count; i++)        {
            //以父对象的缩放值 为子对象的缩放值            
            m_item_trans_list[i].localScale = Vector3.one;
            // UITransform wraps the row so its children can be looked up by name, the same way
            // m_ui_container is used on the line below.
            UITransform item_info_trans = new UITransform(m_item_trans_list[i]);
            // RewardUtil.SetReward fills the nested reward widget from the Reward entry, with
            // flags true, false and true.
            RewardUtil.SetReward(m_ui_container[m_item_trans_list[i]]["reward_item_icon"]["reward"].transform, m_reward_list[i], true, false,true);
            item_info_trans["reward_name_desc"].text = m_reward_list[i].m_name;
            // The reward count is converted to a string and becomes the argument of label 48.
            item_info_trans["reward_num_desc"].text = DocmData.GetEscLabel(48, m_reward_list[i].m_num.ToString());
        }
        // No background sizing call is made here, so the section keeps its template background
        // while rows are added.
        CalChildTransPos(build_trans);
    }

    /// <summary>
    /// Fills the hero-versus-monster comparison: attacker level and name, experience or max-level
    /// state, normal and critical hit counts, then the monster's level, icon, hp lost and hp
    /// remaining.
    /// </summary>
    void SetHeroFightContrastInfo()
    {
        Transform knight_trans = null;
        knight_trans = m_item_pool.AddItem("hero_contrast_info_item");
        m_need_trans_list.Add(knight_trans);
        NGUITools.SetActive(knight_trans.gameObject, true);
        // The dragon level and name are joined with & into one argument for label 43. For example,
        // level 12 with name "Ash" passes "12&Ash".
        m_ui_container[knight_trans]["hero_info"]["title_info"]["attacker_hero_info_lb"].text = DocmData.GetEscLabel(43, m_report_param_hero_attack.m_dragon.m_level + "&" + m_report_param_hero_attack.m_dragon.m_name);
        m_ui_container[knight_trans]["hero_info"]["attacker_hero_icon"].icon = m_report_param_hero_attack.m_dragon.m_icon_name;
        // Both portraits pass 220 as limit_tex_size.
        m_ui_container[knight_trans]["hero_info"]["attacker_hero_icon"].limit_tex_size = 220f;
        // At max level the max-level status widget replaces the normal one, so the experience
        // gained line is written only when the dragon is below max level.
        if (m_report_param_hero_attack.m_show_dragon_maxlevel == true)
        {
            m_ui_container[knight_trans]["hero_info"]["hero_max_level_status"].active = true;
            m_ui_container[knight_trans]["hero_info"]["hero_normal_status"].active = false;
        }
        else
        {
            m_ui_container[knight_trans]["hero_info"]["hero_max_level_status"].active = false;
            m_ui_container[knight_trans]["hero_info"]["hero_normal_status"].active = true;
            // m_add_exp is formatted with commas and becomes the argument of label 60.
            m_ui_container[knight_trans]["hero_info"]["hero_normal_status"]["attacker_hero_normal_level_desc"].text = DocmData.GetEscLabel(60, m_report_param_hero_attack.m_dragon.m_add_exp.LongValueToCommaString());
        }
        m_ui_container[knight_trans]["hero_info"]["normal_attack_effect"].text = DocmData.GetEscLabel(38178, m_report_param_hero_attack.m_dragon_attack_info.m_normal_attack_num.ToString());
        // The critical line appears only when m_is_crit is set; otherwise the widget is hidden
        // rather than left blank.
        if (m_report_param_hero_attack.m_dragon_attack_info.m_is_crit == true)
        {
            m_ui_container[knight_trans]["hero_info"]["special_attack_effect"].text = DocmData.GetEscLabel(38187, m_report_param_hero_attack.m_dragon_attack_info.m_crit_attack_num.ToString());
        }
        else
        {
            m_ui_container[knight_trans]["hero_info"]["special_attack_effect"].active = false;
        }

        // The defender line joins the monster's level with m_target_user_name from the report
        // detail, not with a monster name.
        m_ui_container[knight_trans]["monster_info"]["title_info"]["defender_hero_info_lb"].text = DocmData.GetEscLabel(43,m_report_param_hero_attack.m_monster.m_level+"&"+m_report_detail.m_target_user_name);
        m_ui_container[knight_trans]["monster_info"]["defender_monster_icon"].icon = m_report_param_hero_attack.m_monster.m_icon_name;
        // A monster whose current hp is 0 or below is dimmed to 127/255, about 0.498 per channel.
        // Any living monster is drawn at full white, 1.0 per channel.
        if (m_report_param_hero_attack.m_monster.m_current_hp <= 0)
        {
            m_ui_container[knight_trans]["monster_info"]["defender_monster_icon"].color = new Color((float)(127f / 255), (float)(127f / 255), (float)(127f / 255));
        }
        else
        {
            m_ui_container[knight_trans]["monster_info"]["defender_monster_icon"].color = new Color((float)(255f / 255), (float)(255f / 255), (float)(255f / 255));
        }
        m_ui_container[knight_trans]["monster_info"]["defender_monster_icon"].limit_tex_size = 220f;
        //扣血
        var hp_lose_percent = (((float)m_report_param_hero_attack.m_monster.m_loss_hp) * 100 / ((float)m_report_param_hero_attack.m_monster.m_total_hp)).ToString("F2");
        // hp_lose_percent is m_loss_hp*100/m_total_hp with two decimals. For example, 250 lost of
        // 1000 gives "25.00". Because the division is in float, a total of 0 gives Infinity or NaN
        // text instead of throwing.
        m_ui_container[knight_trans]["monster_info"]["lose_hp_desc"].text = DocmData.GetEscLabel(29, hp_lose_percent);
        // The bar reads m_loss_hp_percent directly, so its fill is not derived from the percentage
        // text above.
        m_ui_container[knight_trans]["monster_info"]["defender_hp_progress_bar"].sliderValue = m_report_param_hero_attack.m_monster.m_loss_hp_percent;
        //当前血量
        var cur_hp_Percent = ((float)m_report_param_hero_attack.m_monster.m_current_hp * 100 / (float)m_report_param_hero_attack.m_monster.m_total_hp).ToString("F2");
        // The current hp percentage uses the same float formula. For example, 750 of 1000 gives
        // "75.00", which becomes the argument of label 5.
        m_ui_container[knight_trans]["monster_info"]["defender_hp_progress_bar"]["desc"].text = DocmData.GetEscLabel(5, cur_hp_Percent);
        // Called last, so the comparison section's layout includes the crit line's visibility and
        // the text set above.
        CalChildTransPos(knight_trans);
    }
}
