/// <summary>
/// Regular gift state: one Reward, an availability flag, a vanish time and an icon.
/// </summary>
public struct RegularGiftData
{
    public Reward m_reward;
    public bool m_have_regular_gift;
    public long m_vanish_time;
    public string m_icon_name;
}
