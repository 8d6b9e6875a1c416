// Tip types of the guide's notifications
public enum BO_NOTI_TYPE
{
	/// <summary>
	/// Numbered from 1, so the default 0 matches none of these tip types.
	/// </summary>
	BN_REMOVE_OBS_ONE = 1,
	BN_BATTLE_CONSEQUENCE_BL = 2,
	BN_TOWN_INFO_ONE = 3,
	BN_RESEARCH_ONE = 4,
	BN_TRAIN_ONE = 5,
	BN_TRAIN_END_ONE = 6,
	BN_UPGRADE_ONE = 7,
}
