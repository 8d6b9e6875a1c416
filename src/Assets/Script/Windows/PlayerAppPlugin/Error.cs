// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum Error
{
	/// <summary>
	/// ForgePackCtl sends it as the int status of its Error windows.
	/// </summary>
	ERR_GENERIC = ErrorView.ERROR_TYPE.NORMAL,
}
