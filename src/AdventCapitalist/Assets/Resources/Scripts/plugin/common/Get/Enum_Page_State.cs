// Pages of the Get window
public enum Enum_Page_State
{
	/// <summary>
	/// The only page, and zero, so a default state is the Get page.
	/// </summary>
	Get_Page = 0,
}
