// Status of a rally's march (ActionDetail.m_action_status, the server's ACTION_STATUS.MARCH numbers).
// The rally windows keep it in an int or in an ActionStatus: it converts both ways.
public struct ActionStatus
{
    public const int ACTION_MARCH = ACTION_STATUS.MARCH.MARCHING;
    public const int ACTION_FIGHT = ACTION_STATUS.MARCH.FIGHTING;
    public const int ACTION_PREPARING = ACTION_STATUS.MARCH.PREPARING;
    public const int ACTION_WAITTING = ACTION_STATUS.MARCH.WAITING;
    /// <summary>
    /// 18 follows FINISH's 17; the literals 15 to 18 have no ACTION_STATUS.MARCH name here.
    /// </summary>
    public const int ACTION_DETACHING = 18;

    /// <summary>
    /// TO_TARGET equals ACTION_MARCH and PREPARE equals ACTION_PREPARING, so each pair compares
    /// equal.
    /// </summary>
    public const int TO_TARGET = ACTION_STATUS.MARCH.MARCHING;
    public const int TO_HOME = ACTION_STATUS.MARCH.RETURNING;
    public const int DEFENSE = ACTION_STATUS.MARCH.DEFENDING;
    public const int PREPARE = ACTION_STATUS.MARCH.PREPARING;
    public const int BACK_WILD_GETTING = 15;
    public const int BACK_BATTLE_GETTING = 16;
    public const int FINISH = 17;

    /// <summary>
    /// The only state; a default ActionStatus holds 0.
    /// </summary>
    private int m_value;

    /// <summary>
    /// Lets an int be assigned directly, e.g. ActionStatus s = ActionStatus.FINISH stores 17.
    /// </summary>
    public static implicit operator ActionStatus(int value)
    {
        ActionStatus status;
        status.m_value = value;
        return status;
    }

    /// <summary>
    /// Unwraps to the int, so s == ActionStatus.FINISH compares as ints.
    /// </summary>
    public static implicit operator int(ActionStatus status)
    {
        return status.m_value;
    }
}
