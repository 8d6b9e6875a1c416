public struct RewardShowBrief
{
    public bool m_is_valid;
    public int m_show_type;
    public System.Collections.Generic.List<Reward> m_reward_list;
    public Chest m_chest;
    public int m_get_type;
    public int m_lv;
    public int m_chest_num;

    public void Init()
    {
        m_is_valid = false;
    }
}
