// Server types of a world map tile (m_server_type), as SVR_WILD_TYPE
public static class ServerType
{
    /// <summary>
    /// Casting from SVR_WILD_TYPE keeps these constants equal to the enum values, so m_server_type
    /// can be compared with either.
    /// </summary>
    public const int BaseTileType = (int)SVR_WILD_TYPE.NORMAL;
    public const int MonsterType = (int)SVR_WILD_TYPE.MONSTER;
    public const int EliteMonsterType = (int)SVR_WILD_TYPE.ELITE_MONSTER;
}
