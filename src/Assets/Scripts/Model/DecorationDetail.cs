/*
 * Holds a decoration count summary and its list, starting from zero counts and an empty list.
 */
using System.Collections.Generic;

public class DecorationDetail
{
    public int m_new_series_num;
    public int m_decoraion_total_num;

    public List<BuildingBrief> m_decoration_list;

    /// <summary>
    /// Static, so it is shared by every instance.
    /// </summary>
    public static List<int> LAST_SERIES_LIST = new List<int>();

    public DecorationDetail()
    {
        m_new_series_num = 0;
        m_decoraion_total_num = 0;
        m_decoration_list = new List<BuildingBrief>();
    }
}
