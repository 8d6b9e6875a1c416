// Which city's actions ActionModel.GetActionDetailList gives.
public enum DISPLAY_TYPE
{
	/// <summary>
	/// Being 0, it is also the enum's default value.
	/// </summary>
	CURRENT_CITY = 0,
}
