// A lord, dragon or monster skill of the skill trees (HeroSkillModel.GetHeroSkillBrief)
public struct HeroSkillBrief
{
    /// <summary>
    /// Values for m_status; being const, they can serve as case labels in a switch on it.
    /// </summary>
    public const int SKILL_STATUS_CAN_UPGRADE = 0; //升级
    public const int SKILL_STATUS_FULL = 2;        //满级

    /// <summary>
    /// Being a struct, a copy carries its own field values, so an edit must go to the stored brief
    /// and not to a copy.
    /// </summary>
    public int m_id;
    public int m_show_id;
    public string m_name;
    public string m_desc;
    public string m_icon_name;
    public int m_status;
    public int m_cur_point;
    public int m_top_point;
    public int m_next_point;
    public int m_remain_point;
    public float m_cur_point_buff_value;
    public float m_next_point_buff_value;
    public int m_buff_id;
    public int m_display_type;
    public string m_buff_name;
}
