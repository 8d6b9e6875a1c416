/// <summary>
/// 邮件跳转按钮的目标窗口类型(0为不跳转)
/// </summary>
public enum WINDOW_TYPE
{
	/// <summary>
	/// Zero is the enum's default, so an unset field of this type means no jump.
	/// </summary>
	WINDOW_TYPE_NONE = 0,
	WINDOW_TYPE_ALLIANCE = 1,
	WINDOW_TYPE_MONSTER = 2,
	WINDOW_TYPE_BUILD = 3,
	WINDOW_TYPE_CORPS = 4,
	WINDOW_TYPE_HERO = 5,
	WINDOW_TYPE_COMBAT = 6,
}
