// DragonEquipPos.m_status of a slot of the dragon.
public class EQUIP_POS_STATUS
{
    /// <summary>
    /// Starts at 0, so a zeroed m_status reads as DRAGON.
    /// </summary>
    public const int DRAGON = 0;
    public const int EMPTY = 1;
    public const int LOCK = 2;
}
