// Icon ids of the alliance window's entries
public enum ALLIANCE_ICON_ID
{
	/// <summary>
	/// Ids run from 1 to 9 without gaps; zero has no entry.
	/// </summary>
	GIFT_1 = 1,
	STORE = 2,
	TASK = 3,
	REPORT = 4,
	HELP = 5,
	COMMENT = 6,
	WAR = 7,
	MEMBER = 8,
	REQUEST = 9,
}
