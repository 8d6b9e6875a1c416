/// <summary>
/// Holds one selectable language entry with an id, int status, name and icon name.
/// </summary>
public struct PlayerLanguageItem
{
    public int m_id;
    public int m_status;
    public string m_name;
    public string m_icon_name;
}
