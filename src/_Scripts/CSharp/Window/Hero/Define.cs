// Constants of the hero windows.
public class Define
{
    /// <summary>
    /// -1 lies outside every zero-based index, so it can stand for no id wherever ids are
    /// non-negative.
    /// </summary>
    public const int INVALID_ID = -1;

    // help source types of HelpModel.GetHelpInfo
    public class ECardType
    {
        public const int HERO_SKILL = 1002;
        public const int MONSTER_POWER = 1006;
        public const int DRAGON = 1007;
    }

    // the dragon's status from the server
    public class ECITY_STATE
    {
        /// <summary>
        /// No constant is 0, so a zero or default state matches none of these.
        /// </summary>
        public const int MARCH_SENT = 1;
        public const int MARCH_RETREAT = 2;
        public const int MARCH_BACK = 3;
        public const int MARCH_ARRIVED = 4;
    }

    // status of an equipment of the server
    public class EItemStatus
    {
        public const int USING = 2;
    }

    // EquipmentModel's comparison of two buffs
    public class EUp_Down
    {
        /// <summary>
        /// EQUAL is 0, the int default, so an unset comparison result reads as equal.
        /// </summary>
        public const int EQUAL = 0;
        public const int UP = 1;
        public const int DOWN = 2;
    }

    // MAIL_SEND_TYPE of the mail window
    public class EMailType
    {
        /// <summary>
        /// Cast from the enum at compile time, so it always follows MAIL_SEND_TYPE.
        /// </summary>
        public const int SUPPORT = (int)MAIL_SEND_TYPE.PLAYER_TO_SUPPORT;
    }

    // "status" of the mail window: the page it opens on
    public class ESupportClick
    {
        /// <summary>
        /// Zero is the int default, so an unset status opens this page.
        /// </summary>
        public const int UNREAD = 0;
    }
}
