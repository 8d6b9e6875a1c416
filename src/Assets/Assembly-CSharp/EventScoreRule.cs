// How an event scores a kind of deed: its type, name and points.
public struct EventScoreRule
{
    public int m_type;
    public string m_desc;
    /// <summary>
    /// Points for one deed; these can be fractional after ParseScoreRule scales them.
    /// </summary>
    public float m_score;
}
