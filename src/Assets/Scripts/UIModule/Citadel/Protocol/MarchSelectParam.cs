/*
 * Collects the settings for one march selection in a single mutable struct: march type, timing,
 * buff, resource, tax and troop lists, target coordinate, knight, flags, rally, reinforcement and
 * load values.
 */
using System.Collections.Generic;

public struct MarchSelectParam
{
    /// <summary>
    /// Build instances with this constructor; default(MarchSelectParam) leaves all three lists null
    /// and sets the ids to zero instead of -1.
    /// </summary>
    public MarchSelectParam(bool init)
    {
        m_knight_id = -1;
        m_has_dragon = false;
        m_cost_time = 30;
        m_buff = 0;
        m_is_instant = false;

        // Copying the struct copies only these list references, so every copy adds to and reads
        // the same lists.
        m_resource_list = new List<Resource>();
        m_tax_list = new List<Resource>();
        m_troop_list = new List<TroopSize>();
        m_target_coord = new Coord();

        m_march_type = 17;
        m_is_max_attack = false;
        m_rally_action_id = -1L;
        m_prepare_time = 0;
        m_side = 0;
        m_occupy_load_value = 0;
        m_reinforce_limit = 0;
        m_reinforce_num = 0;
    }
    public int m_march_type;
    public int m_cost_time;
    public float m_buff;

    public List<Resource> m_resource_list;
    public List<Resource> m_tax_list;
    public List<TroopSize> m_troop_list;
    public Coord m_target_coord;
    public int m_knight_id;

    public bool m_has_dragon;
    public bool m_is_instant;
    public bool m_is_max_attack;

    public long m_rally_action_id;

    public int m_prepare_time;

    public int m_side;

    public long m_occupy_load_value;

    public int m_reinforce_limit;

    public int m_reinforce_num;
};
