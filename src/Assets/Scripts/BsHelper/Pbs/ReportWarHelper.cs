/*
 * One helper in a battle report: user id, name, coordinate, troop result, knight, troop and fort
 * kill counts, and resources.
 */
using System.Collections.Generic;


public struct ReportWarHelper
{
    public int m_user_id;
    public string m_name;
    public Coord m_coord;
    public ReportWarTroopsResult m_troop;
    public ReportKnight m_knight;
    public long m_kill_troop_num;
    public long m_kill_fort_num;
    public List<Resource> m_resource;
}
