// Which rally slot is bought (rally_buy_slot's key4, is_private): RallyLock's private buttons send UNDER_GUILD, its public ones UNDER_UNIT
public enum ALLANCE_SIDE
{
	/// <summary>
	/// Private is 1 and public 0, so the value reads as an is_private flag.
	/// </summary>
	UNDER_GUILD = 1,
	UNDER_UNIT = 0,
}
