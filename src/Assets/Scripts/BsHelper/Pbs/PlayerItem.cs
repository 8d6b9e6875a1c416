/// <summary>
/// Describes one inventory item: id, category, name, owned count, description, display order,
/// function type and icon data.
/// </summary>
public struct PlayerItem
{
    public int m_id;
    public int m_category;
    public string m_name;
    public bool m_can_use_direct;
    public int m_own;
    public string m_desc;
    public int m_display_order;
    public int m_function_type;

    public string m_icon_name;
    public int m_icon_id;
    public int m_icon_type;
}
