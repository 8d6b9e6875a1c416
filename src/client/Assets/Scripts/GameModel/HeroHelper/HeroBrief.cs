// A dragon's name, level and icons (HeroModel.GetHeroBrief)
public struct HeroBrief
{
    public int m_id;
    public string m_name;
    public int m_level;
    /// <summary>
    /// Numeric icon id, beside the icon names.
    /// </summary>
    public int m_icon_id;
    public string m_icon_name;
    /// <summary>
    /// Name of the big icon.
    /// </summary>
    public string m_icon_big;
}
