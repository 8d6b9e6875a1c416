// Soul positions of the forge souls (m_soul_pos_type), in the order of RESEARCH_ID's soul special slots
public enum SoulPos
{
    /// <summary>
    /// Zero-based positions; LEG follows WEAPON here, unlike EquipTypeStatus, where Leg precedes
    /// Weapon.
    /// </summary>
    HEAD = 0,
    CHEST = 1,
    WEAPON = 2,
    LEG = 3,
    WIDGET = 4,
}
