// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public class ErrorInfo
{
	public const int CONFIRM = (int)ErrorView.ERROR_TYPE.NORMAL;
	/// <summary>
	/// Same number as CONFIRM: both are ERROR_TYPE.NORMAL as an int.
	/// </summary>
	public const int WITH_BUTTON = (int)ErrorView.ERROR_TYPE.NORMAL;
}
