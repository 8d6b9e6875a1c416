// Which attackers a tile limits (m_select_type of its limits).
public enum AtkTypeLimitSelect
{
    /// <summary>
    /// Has one value, zero, which is compared against a tile's m_select_type.
    /// </summary>
    TYPE_NONE = 0,
}
