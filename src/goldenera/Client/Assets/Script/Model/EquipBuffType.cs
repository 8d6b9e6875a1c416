// The type of an equipment's buff (EquipBuffBrief.m_type).
public class EquipBuffType
{
    /// <summary>
    /// Numbered 1 to 5, so zero matches no buff type.
    /// </summary>
    public const int PLAYER = 1;
    public const int DRAGON = 2;
    public const int SPEED = 3;
    public const int TROOP = 4;
    public const int ARMY = 5;
}
