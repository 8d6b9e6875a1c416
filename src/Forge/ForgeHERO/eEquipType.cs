// Categories of equipment (GameEquipment.m_category).
public enum eEquipType
{
    /// <summary>
    /// Category 1; any other category number has no member here.
    /// </summary>
    SOUL_EQUIP = 1,
}
