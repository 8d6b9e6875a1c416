/// <summary>
/// Plain fields the caller fills for one reward display. Init clears only m_is_valid; the other
/// fields keep their old values, so a reused instance still holds earlier rewards until they are
/// reassigned.
/// </summary>
public struct RewardShowBrief
{
    // show types of m_show_type, beside global::REWARD_SHOW_TYPE
    public enum REWARD_SHOW_TYPE
    {
        RAID = 17,
        CHEST_FEATURED = 18,
    }

    // get types of m_get_type, as REWARD_WINDOW_GET_TYPE
    public enum GET_TYPE
    {
        CHEST = REWARD_WINDOW_GET_TYPE.OPEN_CHEST,
    }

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
