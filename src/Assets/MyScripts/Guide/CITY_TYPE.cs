// CITY_PARAM_KEY.CT_TYPE of a city of the map
public enum CITY_TYPE
{
	/// <summary>
	/// Stored in the CT_TYPE field, which is index 6 of the basic array.
	/// </summary>
	CT_TOWN = 0,
	CT_SELF = 1,
}
