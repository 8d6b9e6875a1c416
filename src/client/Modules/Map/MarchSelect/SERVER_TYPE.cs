// Server types of a world map tile (m_server_type), beside SVR_WILD_TYPE
public enum SERVER_TYPE
{
    EMPRIS_PALACE = SVR_WILD_TYPE.THRONE,
    /// <summary>
    /// A plain number, not taken from SVR_WILD_TYPE like EMPRIS_PALACE.
    /// </summary>
    FANG_YU_TA = 15,
}
