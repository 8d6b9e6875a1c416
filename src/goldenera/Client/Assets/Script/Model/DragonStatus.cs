// Status of the dragon of the server (DRAGON_STATUS numbers), by the names the hero, forge and jail windows use.
public class DragonStatus
{
    public const int DS_Null = -1;
    public const int DS_Normal = (int)DRAGON_STATUS.NORMAL;
    /// <summary>
    /// IDLE and DS_Normal share one value, as do CAPTURED and DRAGON_CAPTURE, so a switch can list
    /// only one of each pair.
    /// </summary>
    public const int IDLE = (int)DRAGON_STATUS.NORMAL;
    public const int MARCHING = (int)DRAGON_STATUS.MARCHING;
    // an equipment's status when the dragon wears it (it goes with the dragon's marches)
    public const int DISPATCH = Define.EItemStatus.USING;
    public const int INJURED = (int)DRAGON_STATUS.DEAD;
    public const int CAPTURED = (int)DRAGON_STATUS.BEING_ESCORT;
    public const int DRAGON_CAPTURE = (int)DRAGON_STATUS.BEING_ESCORT;
    public const int DRAGON_HAVE_CAPTURED = (int)DRAGON_STATUS.DS_JAIL;
    public const int DRAGON_EXECUTION = (int)DRAGON_STATUS.WAIT_KILL;
    /// <summary>
    /// These two are plain numbers, not taken from DRAGON_STATUS.
    /// </summary>
    public const int MARCH_RETURNING = 10;
    public const int IN_MAP = 11;
}
