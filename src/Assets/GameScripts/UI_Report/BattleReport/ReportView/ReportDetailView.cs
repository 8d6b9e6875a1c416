/*
 * Renders the battle detail window as a recycling scroll list with one participant row per player
 * on each side. Each open resets the row lists, then SetNormalReport builds two index-aligned
 * lists, prefab names and ReportWarHelper records. It places the viewer's side first and remembers
 * where each side's main player sits. The list then calls SetItemValue per row, which dispatches
 * to the attack or defend filler by prefab name. The filler builds the troop table through
 * SetTroopInfo, and each row is then positioned against the previous one through last_trans.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReportDetailView : WindowBaseView
{
    private UIPlayTween play_tween;
    private DynamicScrollObjList m_instant_list = new DynamicScrollObjList();
    /// <summary>
    /// Holds the prefab name for each row, index-aligned with m_data. The list receives only these
    /// names, and the fill callback reads m_data at the same index.
    /// </summary>
    private List<string> m_tran_name_list = new List<string>();
    private List<ReportWarHelper> m_data = new List<ReportWarHelper>();
    private int m_report_type;
    /// <summary>
    /// Row indexes of the main defender and the main attacker. Only those rows get the lead title;
    /// the helper rows after them get the helper title.
    /// </summary>
    private int m_defender_first_index;
    private int m_attacker_first_index;
    private bool m_is_defender_first = true;
    /// <summary>
    /// The last data row filled, used to position the next one. Title rows never update it.
    /// </summary>
    private Transform last_trans = null;

    public ReportDetailView() { }

    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();
        // DynamicLoadNode runs first, so the troop_simple_item copies already sit under the attack
        // and defend templates when the list is bound.
        DynamicLoadNode();
        m_instant_list.Init(m_ui_container["report_list_panel"].transform, m_ui_container["report_list_panel"]["report_list_root"].transform, SetItemValue);
    }
    public override IEnumerator view_open(Hashtable map)
    {
        ReportDetail report_detail = (ReportDetail)map["report_detail"];
        // The report type is recorded before the id check, so it is set even when nothing is
        // shown.
        m_report_type = report_detail.m_type;
        // A report with id -1 is neither activated nor filled.
        if (report_detail.m_id == -1L)
        {
            yield break;
        }
        Util.SetActive(m_trans, true);
        play_tween.Play(true);
        m_is_defender_first = true;
        // Fresh lists on every open, because SetNormalReport only appends; reusing them would
        // carry the previous report's rows into this one.
        m_tran_name_list = new List<string>();
        m_data = new List<ReportWarHelper>();
        SetNormalReport(report_detail);
        m_ui_container["center_root"]["frame_front_bg_root"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SEG_LINE, 32);
        yield break;
    }
    public void DynamicLoadNode()
    {
        // One troop_simple_item goes under the attack template and one under the defend template,
        // both at attack_troop_list_item/troop_simple_root.
        GameObject item_root1 = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(item_root1, m_ui_container["reportdetail_center"]["attack_item"]["attack_troop_list_item"]["troop_simple_root"].transform);

        GameObject item_root2 = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(item_root2, m_ui_container["reportdetail_center"]["defend_item"]["attack_troop_list_item"]["troop_simple_root"].transform);
    }

    private void SetNormalReport(ReportDetail report_detail)
    {
        ReportParamAggression param = (ReportParamAggression)report_detail.m_param;
        bool is_attacker_first = true;
        // The Attack category puts the attacker group first; every other category puts the
        // defender group first.
        if (report_detail.m_category == (int)Category.Attack)
        {
            is_attacker_first = true;
        }
        else
        {
            is_attacker_first = false;
        }
        //进攻方先显示
        if (is_attacker_first)
        {
            // With the attacker first, rows run attacker, attacker helpers, defender, defender
            // helpers. Two attacker helpers put the defender at index 3 (2 + 1).
            m_attacker_first_index = 0;
            ReportWarHelper war_attack_data = new ReportWarHelper();
            war_attack_data.m_troop = param.m_source_troop_result;
            war_attack_data.m_name = report_detail.m_source_user_name;
            war_attack_data.m_coord = report_detail.m_source_coord;
            war_attack_data.m_user_id = report_detail.m_source_user_id;
            war_attack_data.m_kill_troop_num = param.m_source_troop_num;
            // Only the main attacker record carries a fort kill count; the defender records built
            // here never set it.
            war_attack_data.m_kill_fort_num = param.m_source_fort_num;
            m_tran_name_list.Add("attack_item");
            m_data.Add(war_attack_data);
            for (int i = 0; i < param.m_attacker_helper_list.Count; i++)
            {
                m_tran_name_list.Add("attack_item");
                m_data.Add(param.m_attacker_helper_list[i]);
            }
            m_defender_first_index = param.m_attacker_helper_list.Count + 1;
            ReportWarHelper war_defend_data = new ReportWarHelper();
            war_defend_data.m_troop = param.m_target_troop_result;
            war_defend_data.m_name = report_detail.m_target_user_name;
            war_defend_data.m_coord = report_detail.m_target_coord;
            war_defend_data.m_user_id = report_detail.m_target_user_id;
            war_defend_data.m_kill_troop_num = param.m_target_troop_num;
            m_tran_name_list.Add("defend_item");
            m_data.Add(war_defend_data);
            for (int i = 0; i < param.m_helper_list.Count; i++)
            {
                m_tran_name_list.Add("defend_item");
                m_data.Add(param.m_helper_list[i]);
            }
        }
        else
        {
            // With the defender first, the first record built is the target side despite its
            // variable name. The attacker's main row follows the defender's helpers, so one helper
            // puts it at index 2.
            m_defender_first_index = 0;
            ReportWarHelper war_attack_data = new ReportWarHelper();
            war_attack_data.m_troop = param.m_target_troop_result;
            war_attack_data.m_name = report_detail.m_target_user_name;
            war_attack_data.m_coord = report_detail.m_target_coord;
            war_attack_data.m_user_id = report_detail.m_target_user_id;
            war_attack_data.m_kill_troop_num = param.m_target_troop_num;
            m_tran_name_list.Add("defend_item");
            m_data.Add(war_attack_data);
            for (int i = 0; i < param.m_helper_list.Count; i++)
            {
                m_tran_name_list.Add("defend_item");
                m_data.Add(param.m_helper_list[i]);
            }

            m_attacker_first_index = param.m_helper_list.Count + 1;
            ReportWarHelper war_defend_data = new ReportWarHelper();
            war_defend_data.m_troop = param.m_source_troop_result;
            war_defend_data.m_name = report_detail.m_source_user_name;
            war_defend_data.m_coord = report_detail.m_source_coord;
            war_defend_data.m_user_id = report_detail.m_source_user_id;
            war_defend_data.m_kill_troop_num = param.m_source_troop_num;
            war_defend_data.m_kill_fort_num = param.m_source_fort_num;
            m_tran_name_list.Add("attack_item");
            m_data.Add(war_defend_data);
            for (int i = 0; i < param.m_attacker_helper_list.Count; i++)
            {
                m_tran_name_list.Add("attack_item");
                m_data.Add(param.m_attacker_helper_list[i]);
            }
        }
        // The list is sized from the name list alone; row content arrives later through
        // SetItemValue.
        m_instant_list.SetItemListByMaxIdx(m_tran_name_list);
    }
    private void SetItemValue(Transform tran, int index)
    {
        // Title rows need no data and return before last_trans is set, so they are never
        // positioned here nor used as the anchor for the next row.
        if (tran.name.Equals("title_attack_item"))
        {
            return;
        }
        else if (tran.name.Equals("attack_item"))
        {
            SetAttackItemValue(tran, index);
        }
        else if (tran.name.Equals("title_defend_item"))
        {
            return;
        }
        else if (tran.name.Equals("defend_item"))
        {
            SetDefendItemValue(tran, index);
        }
        // From the second row on, each row is positioned relative to the previous one with a gap
        // of 0; index 0 is never repositioned.
        if (index > 0 && last_trans != null)
        {
            UiUtil.SetWidgetUpDown(last_trans, tran, 0, true);
        }
        last_trans = tran; 
    }
    private void SetAttackItemValue(Transform cur_tran, int index)
    {
        ReportWarHelper war_data = m_data[index];
        cur_tran.name = Util.AddParam(index) + cur_tran.name;
        m_ui_container[cur_tran]["attkers_title_user"].text = war_data.m_name;

        // This replaces the plain name set just above. The main attacker row uses label 23035 and
        // every helper row label 38403, both with the player's name as the argument.
        if (index == m_attacker_first_index)
        {
            m_ui_container[cur_tran]["attkers_title_user"].text = DocmData.GetEscLabel(23035, m_data[index].m_name);
        }
        else
        {
            m_ui_container[cur_tran]["attkers_title_user"].text = DocmData.GetEscLabel(38403, m_data[index].m_name);
        }

        // Report type 22 shows the idol status block with only the kill count; any other type
        // shows the normal block with both kill and fort counts.
        if (m_report_type == 22)
        {
            m_ui_container[cur_tran]["attack_idol_status"].SetTab();
            m_ui_container[cur_tran]["attack_idol_status"]["kill_info_root"]["title_desc"].text = Util.LongValueToCommaString(war_data.m_kill_troop_num);
        }
        else
        {
            m_ui_container[cur_tran]["attack_noraml_status"].SetTab();
            m_ui_container[cur_tran]["attack_noraml_status"]["kill_info_root"]["title_desc"].text = Util.LongValueToCommaString(war_data.m_kill_troop_num);
            m_ui_container[cur_tran]["attack_noraml_status"]["force_info_root"]["title_desc"].text = Util.LongValueToCommaString(war_data.m_kill_fort_num);
        }

        SetTroopInfo(cur_tran, war_data.m_troop);
        // After the troop list is filled, the line and the troop list are positioned against each
        // other with a gap of 10. The background is then reset to 10 by 10 before
        // UiUtil.SetBackgroundHeight runs on the row, so every fill, including a reused row,
        // starts from the same background size.
        Transform line_parent = m_ui_container[cur_tran]["line"].transform;
        Transform target_class = m_ui_container[cur_tran]["attacker_troops_list"].transform;
        UiUtil.SetWidgetUpDown(line_parent, target_class, 10, true);
        m_ui_container[cur_tran]["attack_item_bg"].widget_size = new Vector2(10, 10);
        UiUtil.SetBackgroundHeight(cur_tran, m_ui_container[cur_tran]["attack_item_bg"].transform, 0);
    }
    private void SetDefendItemValue(Transform cur_tran, int index)
    {
        ReportWarHelper war_data = m_data[index];
        // The main defender row puts label 28352 in front of the name; helper rows use the same
        // escaped helper label as attack rows.
        if (m_defender_first_index == index)
        {
            m_ui_container[cur_tran]["attkers_title_user"].text = DocmData.GetLabel(28352) + m_data[index].m_name;
        }
        else
        {
            m_ui_container[cur_tran]["attkers_title_user"].text = DocmData.GetEscLabel(38403, m_data[index].m_name);
        }
        // Report type 22 only changes the killed column title; the kill count below is filled the
        // same way for every type.
        if (m_report_type == 22)
        {
            m_ui_container[cur_tran]["title_killed"].text = DocmData.GetLabel(38239);
        }
        else
        {
            m_ui_container[cur_tran]["title_killed"].text = DocmData.GetLabel(38309);
        }
        m_ui_container[cur_tran]["kill_info_root"]["title_desc"].text = Util.LongValueToCommaString(war_data.m_kill_troop_num);
        SetTroopInfo(cur_tran, war_data.m_troop);
        Transform line_parent = m_ui_container[cur_tran]["line"].transform;
        Transform target_class = m_ui_container[cur_tran]["attacker_troops_list"].transform;
        UiUtil.SetWidgetUpDown(line_parent, target_class, 10, true);
        m_ui_container[cur_tran]["defend_item_bg"].widget_size = new Vector2(10, 10);
        UiUtil.SetBackgroundHeight(cur_tran, m_ui_container[cur_tran]["defend_item_bg"].transform, 0);
    }

    private void SetTroopInfo(Transform tran, ReportWarTroopsResult attack_param)
    {
        // Spacing passed to ObjInstantian for the troop entries.
        int interval = 96;
        List<TroopSize> troop_list = new List<TroopSize>();
        troop_list = attack_param.m_raw;
        ObjInstantian instant = new ObjInstantian();
        List<Transform> instant_list = new List<Transform>();

        Transform item_root = m_ui_container[tran]["attack_troop_list_item"].transform;
        Transform parent_root = m_ui_container[tran]["attacker_troops_list"].transform;
        instant.Init(parent_root, interval, 1.0f, 1, false);
        // One entry is instantiated per raw troop. m_survive, m_died and m_wounded are read at the
        // same index, so each needs at least as many entries as m_raw.
        instant.Instantiate(troop_list.Count, ref instant_list);
        for (int i = 0; i < troop_list.Count; i++)
        {
            instant_list[i].localScale = Vector3.one;
            Transform item = instant_list[i];
            m_ui_container[item]["attacker_name"].text = troop_list[i].m_name.ToString();
            m_ui_container[item]["attacker_survived"].text = Util.LongValueToCommaString(attack_param.m_survive[i].m_num);
            // Normal troops use their own icon, category and tier. Every other type is shown as a
            // city wall, with its icon and tier looked up by m_id.
            switch (troop_list[i].m_troop_type)
            {
                case (int)TroopSize.TroopType.Normal:
                    m_ui_container[item]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
                    m_ui_container[item]["troop_icon"].icon = troop_list[i].m_icon_name;
                    UiUtil.SetTroopType(m_ui_container[item]["troop_type_icon"], troop_list[i].m_category, troop_list[i].m_tier, m_ui_container[item]["gem_root"].transform);
                    break;
                default:
                    m_ui_container[item]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 45);
                    m_ui_container[item]["troop_icon"].icon = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, troop_list[i].m_id);
                    CityWallBrief city_wall = CityWallModel.GetCityWallBrief(troop_list[i].m_id);
                    UiUtil.SetTroopType(m_ui_container[item]["troop_type_icon"], (int)Category.Aid, city_wall.m_tier, m_ui_container[item]["gem_root"].transform);
                    break;
            }

            // With no wounded, only the died count shows. Otherwise the formatted died and wounded
            // counts, joined by "&", are passed as one argument to label 56.
            if (attack_param.m_wounded[i].m_num == 0)
            {
                m_ui_container[item]["attacker_killed"].text = Util.LongValueToCommaString(attack_param.m_died[i].m_num);
            }
            else
            {
                m_ui_container[item]["attacker_killed"].text = DocmData.GetEscLabel(56, Util.LongValueToCommaString(attack_param.m_died[i].m_num) + "&" + Util.LongValueToCommaString(attack_param.m_wounded[i].m_num));
            }
        }
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Without a tween the root is deactivated at once.
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            Util.SetActive(m_trans, false);
        }
        yield break;
    }
}
