// A star stage title of the bounty rewards list
public struct GoalStarBrief
{
    /// <summary>
    /// A default struct has both fields zero.
    /// </summary>
    public int m_id;
    /// <summary>
    /// A long, so counts beyond the int range still fit.
    /// </summary>
    public long m_num;
}
