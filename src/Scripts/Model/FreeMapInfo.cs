// A map of the city from Config/free_map_config.
public struct FreeMapInfo
{
    /// <summary>
    /// A value struct, so assigning it copies the id, the size and the icon string reference.
    /// </summary>
    public int m_id;
    public int m_size;
    public string m_icon;
}
