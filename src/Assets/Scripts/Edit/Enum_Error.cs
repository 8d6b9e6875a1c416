// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum Enum_Error
{
	/// <summary>
	/// Takes its number from ErrorView.ERROR_TYPE.NORMAL, so the two always stay equal.
	/// </summary>
	CONFIRM = ErrorView.ERROR_TYPE.NORMAL,
}
