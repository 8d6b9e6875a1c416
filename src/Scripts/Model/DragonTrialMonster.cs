/*
 * This is a struct, yet its two List fields are references. A copy of the struct therefore still
 * shares the same reward lists with the original.
 */
using System.Collections.Generic;

// The monster of the dragon trial and the player's attacks on it (DragonTrialModel.GetDragonTrialMonsterInfo).
public struct DragonTrialMonster
{
    public int m_monster_type;
    public int m_monster_id;
    public int m_cur_attack_times;
    public int m_total_attack_times;
    public List<Reward> m_total_reward_list;
    public Reward m_cur_reward;
    public bool m_has_lucky_bag;
    // the rewards the player got from the attacks just made
    public List<Reward> m_reward_list;
}
