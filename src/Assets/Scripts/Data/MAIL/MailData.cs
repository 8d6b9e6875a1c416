/*
 * Mail enums and structs: icons, display categories, jump targets, operations, inbox, outbox or
 * report selection, single or multiple operation, a parameter pair for one operation, and one chat
 * message with translation, gift and rewards.
 */
using System.Collections.Generic;

public enum MAIL_ICON {
    SYSTEM_NOTICE = 0,
    SYSTEM_ACTIVITY,
    SYSTEM_HOLIDAY,
    SUPPORT_HELP,
    EVENT_REWARD,
    ALLIANCE,
    ALLIANCE_INVITE,
    ALLIACE_MANANGE
};

public enum MAIL_DISPLAY_TYPE {
    /// <summary>
    /// Only NORMAL has an explicit value; the later members count up from it, so
    /// SYSTEM_LEAVE_ALLIANCE is 11.
    /// </summary>
    NORMAL = 0,//普通类型
    ALLIANCE, //联盟邮件
    SYSTEM_NOTICE,//系统通知
    SYSTEM_ACTIVITY,//系统活动
    SYSTEM_ENCOURAGE, //系统鼓励
    SYSTEM_EVENT,//系统事件
    SYSTEM_HOLIDAY, //系统节日
	SYSTEM_NEW_PLAYER_AL, //系统新玩家联盟类型
	SYSTEM_ALLIANCE_ENCOURAGE,//系统创建联盟的鼓励
	SYSTEM_ALLIANCE_INVITE,//联盟邀请函
	SUPPORT_HELP,
	SYSTEM_LEAVE_ALLIANCE,
};


public enum MAIL_JUMP_TYPE
{
	NONE,
	FACE_BOOK,
	IAP,
	EVENT,
	ACCOUNT,
	NORMAL_URL,
	HOW_TO_PLAY,
};


public enum MAIL_OPERATE_TYPE
{
    MARK_READ = 0,
    DELETE,
    STAR,
    UNSTAR,
    COLLECT_REWARD,
	ACCEPT_INVITE,
};


public enum MAIL_IO_TYPE
{
    MAIL_RECEIVE = 0,
    MAIL_SEND,
    REPORT
};

public enum MAIL_OP_TYPE
{
    SINGLE = 0,
    MULTI
};



public struct MailParam
{
    public int m_op_type;
    public long m_mail_id;
};


public struct MailChat
{
	public long m_id;
	public string m_from;
	public string m_from_icon;
	public string m_content;
	/// <summary>
	/// The translated text is stored next to m_content rather than replacing it, and m_raw_language
	/// is a plain int.
	/// </summary>
	public string m_translate_content;
	public int m_raw_language;
	public long m_time;
	public int m_gift_id;
	public string m_gift_icon;
	public bool m_sendself;
	public bool m_is_gift_collect;
	public bool m_is_pick_type;
	public string m_to;
	public List<Reward> m_reward_list;
}
