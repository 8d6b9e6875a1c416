// Fields of a city's "basic" array of the map (index 0 is its position)
public enum CITY_PARAM_KEY
{
	/// <summary>
	/// Indexes 1 to 12 with no gap, so reading CT_FROM_ID needs an array of 13 or more entries.
	/// </summary>
	CT_PRIVATE_RES_ID = 1,
	CT_PLAYER_STATUS = 2,
	CT_PLAYER_ID = 3,
	CT_PLAYER_NAME = 4,
	CT_SVR_NAME = 5,
	CT_TYPE = 6,
	CT_FORCE = 7,
	CT_SVR_ID = 8,
	CT_PLAYER_AGE = 9,
	CT_PLAYER_LEVEL = 10,
	CT_OCCUPY_TIME = 11,
	CT_FROM_ID = 12,
}
