// States of a map idol (MapIdolBiref.m_status)
public enum MapIdolStatus
{
    /// <summary>
    /// Values 0 to 3 are all named, so default(MapIdolStatus) is IDOL_STATUS_EXTINCT.
    /// </summary>
    IDOL_STATUS_EXTINCT = 0,
    IDOL_STATUS_OCCUPIED_PROTECTED = 1,
    IDOL_STATUS_NONE_PROTECTED = 2,
    IDOL_STATUS_OCCUPIED = 3,
}
