/*
 * Holds the full view of one quest: short and long descriptions, int status, icon, name, related
 * id and type, objective value, reward list, character id and reward get type.
 */
using System.Collections.Generic;


public struct QuestDetail
{
    public int m_id;
    public string m_short_desc;
    public string m_desc;
    public int m_status;
    public string m_icon_name;
    public string m_name;
    public int m_relate_id;
    public int m_objective_value;
    public List<Reward> m_reward_list;
    public int m_relate_type;
    public int m_character_id;   // 1000 哥哥 2000 护士
    public int m_reward_get_type;

}
