/*
 * Builds the troop bonus comparison page of a battle report. On open it picks the normal or
 * alliance tab from the status flag. It then fills a recycling scroll list with one legend row
 * followed by a divider and a detail row per buff stage. The list calls back with each row's
 * transform and index. The callback maps the index back to a stage, labels the divider, and
 * compares source and target buff values per position and category, marking each cell with a red
 * or green triangle or a dash.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class ReportBonusView : WindowBaseView
{
    /// <summary>
    /// Appended to a category's integer value to form its cell name, e.g. category value 3 gives
    /// "3_slot_root".
    /// </summary>
    private static string NEED_ITEM_NAME = "_slot_root";

    private UIPlayTween m_play_tween;
    private ReportDetail m_report_detail;
    private ReportParamAggression m_param;
    /// <summary>
    /// Recycling list whose rows are filled on demand by DynamicSetReportBounsItem, so
    /// m_report_detail and m_param must be set before it asks for rows.
    /// </summary>
    private DynamicScrollObjList m_report_bonus_list = new DynamicScrollObjList();
    private int m_constant;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare(new string[] { "report_bonus_page" });
        // Binds the panel, the row root and the fill callback; no rows exist until
        // SetTroopBonusDetailPage hands the list its name list.
        m_report_bonus_list.Init(m_ui_container["report_bonus_list_panel"].transform, m_ui_container["report_bonus_list_root"].transform, DynamicSetReportBounsItem);
    }
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);
        SetTroopBonusDetailPage(map);
        yield break;
    }
    public override IEnumerator view_close(Hashtable map)
    {
        // Without a tween the root is hidden directly instead of animating out.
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
    public void SetTroopBonusDetailPage(Hashtable map)
    {
        m_report_detail = (ReportDetail)map["report_detail"];
        int status = (int)map["status"];
        // Status 0 shows the normal tab, where the mail button is toggled by report type. Any
        // other status shows the alliance tab, and the mail button is left as it was.
        if (status == 0)
        {
            m_ui_container["normal_root"].SetTab();
            if (m_report_detail.m_type == (int)TILE_USER_TYPE.IDOL)
            {
                //野蛮人不能发邮件
                m_ui_container["normal_root"]["mail_btn"].active = false;
            }
            else
            {
                m_ui_container["normal_root"]["mail_btn"].active = true;
            }
        }
        else
        {
            m_ui_container["alliance_root"].SetTab();
        }
        // The report param must be a ReportParamAggression; the explicit cast throws for any other
        // non-null type.
        m_param = (ReportParamAggression)m_report_detail.m_param;
        List<string> list = new List<string>();
        list.Add("report_bonus_desc_item");
        // After the single legend row, each source buff stage adds one divider and one detail row;
        // e.g. two stages give desc, split, detail, split, detail at indices 0 to 4.
        for (int i = 0; i < m_param.m_source_total_buff.Count; i++)
        {
            list.Add("report_bonus_splite_item");
            list.Add("report_bonus_detail_item");
        }
        m_report_bonus_list.SetItemListByMaxIdx(list);
    }

    public void DynamicSetReportBounsItem(Transform trans, int index)
    {
        if (trans.name == "report_bonus_splite_item")
        {
            // Index 0 is the legend, so (index - 1) / 2 maps both rows of a pair to their stage:
            // indices 1 and 2 give 0, and 3 and 4 give 1. A stage with no case here keeps whatever
            // text the reused row already had.
            int idx = (index - 1) / 2;
            switch (idx)
            {
                case (int)TroopBonusDetailPage.T10_BEFORE_ATTACK:
                    m_ui_container[trans]["cur_lb"].text = DocmData.GetLabel(38443);
                    break;
                case (int)TroopBonusDetailPage.T10_AFTER_ATTACK:
                    m_ui_container[trans]["cur_lb"].text = DocmData.GetLabel(38444);
                    break;
                case (int)TroopBonusDetailPage.NORMAL_BEFORE_ATTACK:
                    m_ui_container[trans]["cur_lb"].text = DocmData.GetLabel(38445);
                    break;
                case (int)TroopBonusDetailPage.NORMAL_AFTER_ATTACK:
                    m_ui_container[trans]["cur_lb"].text = DocmData.GetLabel(38446);
                    break;
            }
        }
        if (trans.name == "report_bonus_detail_item")
        {
            int idx = (index - 1) / 2;
            // Source and target lists are read at the same stage index, so the target list needs
            // at least as many entries as the source list.
            ReportAttackTroopCategoryBuff s_buff = m_param.m_source_total_buff[idx];
            ReportAttackTroopCategoryBuff t_buff = m_param.m_target_total_buff[idx];

            // Walks every position from Attack up to, but not including, Max. A position with no
            // case below leaves pos_str empty.
            for (int pos = (int)TroopPosition.Attack; pos < (int)TroopPosition.Max; pos++)
            {
                // In the attacker's view, a higher source value gets the red triangle, a lower one
                // gets green, and an equal one gets a dash. A report whose category is neither
                // Attack nor Defence leaves the row untouched.
                if (m_report_detail.m_category == (int)Category.Attack)
                {
                    foreach (TROOP_BUFF_CATEGORY category in System.Enum.GetValues(typeof(TROOP_BUFF_CATEGORY)))
                    {
                        string pos_str = string.Empty;

                        switch (pos)
                        {
                            case (int)TroopPosition.Attack:
                                pos_str = "attack_root";
                                break;
                            case (int)TroopPosition.Life:
                                pos_str = "life_root";
                                break;
                            case (int)TroopPosition.Defend:
                                pos_str = "defense_root";
                                break;
                        }
                        // Enum values serve both in the cell name and as indexes into
                        // m_buff_category_list, so that list must hold an entry at each category's
                        // value.
                        string lb_str = (int)category + NEED_ITEM_NAME;
                        if (s_buff.m_buff_category_list[(int)category].m_buff_val_list[pos] > t_buff.m_buff_category_list[(int)category].m_buff_val_list[pos])
                        {
                            m_ui_container[trans][pos_str][lb_str]["icon_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["icon_status"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_RED);
                        }
                        else if (s_buff.m_buff_category_list[(int)category].m_buff_val_list[pos] < t_buff.m_buff_category_list[(int)category].m_buff_val_list[pos])
                        {
                            m_ui_container[trans][pos_str][lb_str]["icon_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["icon_status"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_GREEN);
                        }
                        else
                        {
                            m_ui_container[trans][pos_str][lb_str]["lb_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["lb_status"]["lb"].text = "-";
                        }
                    }

                }
                else if (m_report_detail.m_category == (int)Category.Defence)
                {
                    // The defender's view flips the comparison: a source value below the target's
                    // gets red, one above it gets green, and an equal one a dash.
                    foreach (TROOP_BUFF_CATEGORY category in System.Enum.GetValues(typeof(TROOP_BUFF_CATEGORY)))
                    {
                        string pos_str = string.Empty;

                        switch (pos)
                        {
                            case (int)TroopPosition.Attack:
                                pos_str = "attack_root";
                                break;
                            case (int)TroopPosition.Life:
                                pos_str = "life_root";
                                break;
                            case (int)TroopPosition.Defend:
                                pos_str = "defense_root";
                                break;
                        }
                        string lb_str = (int)category + NEED_ITEM_NAME;
                        if (s_buff.m_buff_category_list[(int)category].m_buff_val_list[pos] < t_buff.m_buff_category_list[(int)category].m_buff_val_list[pos])
                        {
                            m_ui_container[trans][pos_str][lb_str]["icon_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["icon_status"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_RED);
                        }
                        else if (s_buff.m_buff_category_list[(int)category].m_buff_val_list[pos] > t_buff.m_buff_category_list[(int)category].m_buff_val_list[pos])
                        {
                            m_ui_container[trans][pos_str][lb_str]["icon_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["icon_status"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_GREEN);
                        }
                        else
                        {
                            m_ui_container[trans][pos_str][lb_str]["lb_status"].SetTab();
                            m_ui_container[trans][pos_str][lb_str]["lb_status"]["lb"].text = "-";
                        }
                    }

                }
            }
        }

        if (trans.name == "report_bonus_desc_item")
        {
            // The legend row shows the same red and green triangle icons that the detail cells
            // use.
            m_ui_container[trans]["cue_lb1_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_RED);
            m_ui_container[trans]["cue_lb3_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)DataUtil.MISSING_NAME.TRIANGLE_GREEN);
        }
    }
}
