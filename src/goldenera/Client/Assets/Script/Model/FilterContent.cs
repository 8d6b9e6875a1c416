/*
 * A struct, so its copies share one m_filter_list: a change to the list shows in every copy.
 */
using System.Collections.Generic;

// One row of the forge filter: its type (FilterContentType) and its choices.
public struct FilterContent
{
    public int m_type;
    public bool m_all_selected;
    public string m_name;
    public List<FilterItem> m_filter_list;
}
