/// <summary>
/// One reward entry whose m_type holds a REWARD_TYPE value as an int. The nested TYPE.EQUIPMENT
/// takes REWARD_TYPE.EQUIP through global::, which forces the lookup to start at the root
/// namespace.
/// </summary>
public struct Reward
{
    // reward types of m_type, as REWARD_TYPE
    public enum TYPE
    {
        EQUIPMENT = global::REWARD_TYPE.EQUIP,
    }

    public int m_type;
    public long m_id;
    public int m_num;
    public int m_rate;
    public string m_name;
    public string m_desc;
    public int m_price;
    public string m_icon_name;
    public string m_big_icon_name;
    public int m_dispaly_order;
    public int m_level;
    public string m_quality_icon;
    public int m_purple_price;
    public bool m_is_advance;
}
