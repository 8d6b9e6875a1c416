/*
 * Nests ReportAttackCategoryBuff entries under one report troop category.
 */
using System.Collections.Generic;


public struct ReportAttackTroopCategoryBuff
{
    public REPORT_TROOP_CATEGORY m_category;
    public List<ReportAttackCategoryBuff> m_buff_category_list;
}
