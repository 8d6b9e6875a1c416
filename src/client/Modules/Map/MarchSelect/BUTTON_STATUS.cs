// Pages of the march effect window
public enum BUTTON_STATUS
{
	MARCH_SUPPLY = 0,
	ENCAMP_SUPPLY = 1,
	MARCH_CAPACITY = 2,
}
