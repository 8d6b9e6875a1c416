/// <summary>
/// Production contributed by one base: id, icon, name and amount.
/// </summary>
public struct ResourceProductionBreif
{
    public int m_base_id;
    public string m_icon_name;
    public string m_base_name;
    public int m_production;
}
