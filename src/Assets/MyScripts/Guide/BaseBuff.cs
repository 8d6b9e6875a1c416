// Buffs of the guide's city (BUFF_TYPE numbers).
public enum BaseBuff
{
	/// <summary>
	/// Both take their numbers from BUFF_TYPE and follow any change made there.
	/// </summary>
	GLOBLE_CITY_QUEUE_NUM = BUFF_TYPE.QUEUE_NUM,
	CITY_FORCE = BUFF_TYPE.ADD_FORCE,
}
