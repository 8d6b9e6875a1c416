// The dragon of a player, from the "dragon" field of the server's player table.
public struct DragonDetail
{
    /// <summary>
    /// As a struct, assigning a DragonDetail copies every field, while m_equip_json and the strings
    /// remain shared references.
    /// </summary>
    public int m_user_id;
    public string m_name;
    public int m_level;
    public int m_top_level;
    public int m_exp;
    public int m_cur_level_exp;
    public int m_next_level_exp;
    public int m_icon_id;
    public string m_icon_name;
    public string m_icon_big;
    // EHeroStatus
    public int m_status;
    /// <summary>
    /// Equipment kept as a raw JSON object rather than as DragonEquip values.
    /// </summary>
    public JSONObject m_equip_json;
    public HeroCaptorBrief m_hero_captor_brief;
    public int m_target_pos_id;
    public int m_target_sid;
}
