// Buffs of the map (BUFF_TYPE numbers).
public enum BufferType
{
    /// <summary>
    /// The single member's value, 232, must equal the server's BUFF_TYPE number.
    /// </summary>
    RESEARCH_HEROENERGY_ROLLBACK = 232,
}
