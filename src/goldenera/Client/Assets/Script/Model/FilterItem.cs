// One choice of a filter of the forge windows (a part, a buff or a status).
public struct FilterItem
{
    /// <summary>
    /// A struct, so setting m_selected on a copy leaves the original unchanged.
    /// </summary>
    public int m_id;
    public string m_name;
    public int m_order;
    public bool m_selected;
}
