// Positions of an equipment: the game's (1 to 5, as the forge's filters) and the server's slots (5 to 7 are the guard's).
public class EquipmentType
{
    public const int HEAD = 1;
    public const int CHEST = 2;
    public const int LEGS = 3;
    public const int WEAPON = 4;
    public const int GUARD = 5;

    /// <summary>
    /// GUARD and SHOULDER are both 5, since the game's and the server's numbering overlap, so a
    /// switch over one int can list only one of them.
    /// </summary>
    public const int SHOULDER = 5;
    public const int GUARD_1 = 6;
    public const int GUARD_2 = 7;

    // slots of the equipment bag unlocked by one purchase
    public const int UNLOCK_COUNT_PER_BUY = Const.PACKAGE_ONCE_UNLOCK_NUM;
}
