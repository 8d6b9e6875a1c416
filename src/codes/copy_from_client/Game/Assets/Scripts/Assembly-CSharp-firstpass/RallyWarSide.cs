// Sides of the SpeedUp window for a rally war (m_side)
public enum RallyWarSide
{
    /// <summary>
    /// No member is zero, so default(RallyWarSide) names no side.
    /// </summary>
    Detail = 1,
}
