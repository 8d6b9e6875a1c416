// Types of the broadcasts of the server
public enum BroadcastType
{
	/// <summary>
	/// The numbers 1 to 4 must match the server's broadcast type codes.
	/// </summary>
	BOSS_BE_ATTACKED = 1,
	BATH_NOTICE = 2,
	ARCHIVE_NOTICE = 3,
	PD_NOTICE = 4,
}
