/*
 * Troop outcome for one side. Raw, surviving, dead and wounded TroopSize lists each sit beside a
 * separately stored int total, so the totals are not derived from the lists. It also holds the
 * force change and resources.
 */
using System.Collections.Generic;


public struct ReportWarTroopsResult
{
    public List<TroopSize> m_raw;
    public int m_raw_num;
    public List<TroopSize> m_survive;
    public int m_survive_num;
    public List<TroopSize> m_died;
    public int m_died_num;
    public List<TroopSize> m_wounded;
    public int m_wounded_num;
    public long m_force_diff;
    public List<Resource> m_resource;
}
