/*
 * Pairs one troop buff category with its list of int buff values.
 */
using System.Collections.Generic;


public struct ReportAttackCategoryBuff
{
    public TROOP_BUFF_CATEGORY m_category; //攻击者这里需要除以100，作为百分比
    public List<int> m_buff_val_list;
}
