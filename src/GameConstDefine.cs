// Constants of the knight and jail models.
public class GameConstDefine
{
    // a knight's assignment of the server (knight [id, status])
    public enum KNIGHT_ASSIGN_STATUS
    {
        /// <summary>
        /// The numbers are not in declaration order: MARCH is 1 and ASSIGNED is 2.
        /// </summary>
        NO_POS_TO_FIGHT = 0,
        ASSIGNED = 2,
        MARCH = 1,
    }

    /// <summary>
    /// Inside GameConstDefine this nested BUFF_TYPE hides the global enum of the same name, which
    /// is why the member's value has to name global::BUFF_TYPE.
    /// </summary>
    public enum BUFF_TYPE
    {
        BT_WG_KNI_PRO = global::BUFF_TYPE.KIGHT_BASE_BONUS,
    }

    public enum ITEMFUNCTION
    {
        KNIGHT_EXP = ITEM_FUNCTION.ADD_KNIGHT_EXP,
    }

    public enum BASIC_FACTOR
    {
        KNIGHT_MAX_LEVEL = 1,
    }

    // action types of the server (ACTION_TYPE)
    public enum ACTION_CLASS
    {
        JAIL_RALLY = ACTION_TYPE.ESCORT_DRAGON,
    }

    // request types (queues) of MdNetParam
    public enum NET_TYPE
    {
        NET_ALL = 0,
        NET_BUILD = 2,
    }
}
