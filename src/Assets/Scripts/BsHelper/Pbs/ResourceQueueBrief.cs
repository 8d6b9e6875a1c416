/// <summary>
/// Resource queue summary: id, count and a long resource number.
/// </summary>
public struct ResourceQueueBrief
{
    public int m_id;
    public int m_count;
    public long m_resource_num;
}
