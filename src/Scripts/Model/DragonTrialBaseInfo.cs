// The dragon trial of the player, from the server's dragon_trial table (DragonTrialModel.GetDragonTrialBaseInfo).
public class DragonTrialBaseInfo
{
    // DRAGON_STATUS: normal or rage mode
    public int m_cur_status;
    /// <summary>
    /// A plain class of public fields with no logic. The model fills it, and the views read it.
    /// </summary>
    public long m_dragonshard_own;
    public int m_attack_cost;
    public long m_next_free_time;
    public int m_can_free_attack_times;
    /// <summary>
    /// This flag is set on its own; nothing here computes it from m_can_free_attack_times.
    /// </summary>
    public bool m_can_free_attack;
    public string m_lucky_bag_icon_name;
    public bool m_has_rage_mode;
    public bool m_is_dragon_trial_open;
    // DRAGON_TRIAL_STATUS
    public int m_dragon_trial_status;
    public long m_dragon_trial_open_time;
    public long m_dragon_trial_end_time;
    public bool m_player_has_dragon;
}
