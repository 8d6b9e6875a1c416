/// <summary>
/// One resource: id, name, long owned amount, icon and unlock flag.
/// </summary>
public struct Resource
{
    public int m_id;
    public string m_name;
    public long m_own;
    public string m_icon_name;
    public bool m_is_unlock;
}
