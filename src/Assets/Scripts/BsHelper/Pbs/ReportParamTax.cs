/*
 * Tax report payload: collected long resource amounts, the king's uid, avatar, VIP level,
 * position, alliance nickname and name, the TaxRank list, and the ids m_sid, m_ksid and
 * m_throne_sid.
 */
using System.Collections.Generic;


public struct ReportParamTax
{
    public List<long> m_resource_list;
    public long m_king_uid;
    public int m_king_avatar;
    public int m_king_vip_level;
    public int m_king_pos;
    public string m_king_alnick;
    public string m_king_name;
    public List<TaxRank> m_tax_rank_list;
	public int m_sid;
	public int m_ksid;
	public int m_throne_sid;
}
