// Pages of the train window ("status")
public enum BUILDING_TROOP_STATUS
{
	/// <summary>
	/// Values are set explicitly, so reordering the members leaves each page's number unchanged.
	/// </summary>
	NORMAL = 0,
	SAVAGE = 1,
	UPDATE = 2,
	ELVES = 3,
	RELOAD = 4,
}
