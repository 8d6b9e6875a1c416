// Function types of buildings (BUILDING_FUNCTION_TYPE numbers) of the chat pop menu.
public class BuildFunctionType
{
	/// <summary>
	/// Holds BUILDING_FUNCTION_TYPE.CONSULATE as an int, so it compares with ints without a cast.
	/// </summary>
	public const int Embassy = (int)BUILDING_FUNCTION_TYPE.CONSULATE;
}
