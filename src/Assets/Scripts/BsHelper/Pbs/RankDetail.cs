/*
 * One page of a ranking: type name, description, refresh time, a separate m_user_rank entry, the
 * total page count and the listed Rank rows.
 */
using System.Collections.Generic;


public struct RankDetail
{
    public long m_last_refresh_time;
    public string m_rank_type_name;
    public string m_desc;
    public Rank m_user_rank;
    public int m_total_page_num;
    public List<Rank> m_rank_list;
}
