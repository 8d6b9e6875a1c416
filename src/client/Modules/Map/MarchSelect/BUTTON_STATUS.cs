// Pages of the march effect window
public enum BUTTON_STATUS
{
	/// <summary>
	/// One value per page, numbered from 0 to 2.
	/// </summary>
	MARCH_SUPPLY = 0,
	MARCH_CAPACITY = 1,
	ENCAMP_SUPPLY = 2,
}
