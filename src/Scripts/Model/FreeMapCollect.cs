// A resource the people of the city collect (the server's people_collect), until m_end_time; m_resource_id -1 for none.
public struct FreeMapCollect
{
    /// <summary>
    /// A value struct. A default instance has resource id 0, not the -1 that marks none.
    /// </summary>
    public int m_resource_id;
    public int m_resource_num;
    public long m_end_time;
}
