// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum ErrorStatus
{
	/// <summary>
	/// Same number as ErrorView.ERROR_TYPE.NORMAL, so it always stays equal to it.
	/// </summary>
	None = ErrorView.ERROR_TYPE.NORMAL,
}
