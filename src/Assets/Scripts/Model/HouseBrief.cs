// The house's bonuses at a level (HouseModel.GetHouseBrief)
public struct HouseBrief
{
    public int m_self_bouns;
    public int m_total_bouns;
    public int m_total_capacity;
    /// <summary>
    /// Train speeds and troop attack are floats, while the bonuses and the capacity are whole
    /// numbers.
    /// </summary>
    public float m_self_train_speed;
    public float m_total_train_speed;
    public float m_cur_troop_attack;
}
