// March types of a march ("type" of the march windows, MarchSelectParam.m_march_type), as MARCH_TYPE
public static class MarchType
{
    public const int TRANSPORT = (int)MARCH_TYPE.TRANSPORT;
    /// <summary>
    /// Same number as TRANSPORT: both names stand for MARCH_TYPE.TRANSPORT.
    /// </summary>
    public const int MT_TRANSPORT = (int)MARCH_TYPE.TRANSPORT;
    public const int MT_SUPPORT_ARMY = (int)MARCH_TYPE.REINFORCE;
}
