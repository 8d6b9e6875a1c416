// How a chest is got (Chest.m_get_type).
public enum ChestGetType
{
    /// <summary>
    /// Zero is the only kind named here, and it is also the enum's default value.
    /// </summary>
    CHEST = 0,
}
