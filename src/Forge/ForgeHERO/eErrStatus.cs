// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum eErrStatus
{
    /// <summary>
    /// Takes its number from ErrorView.ERROR_TYPE.NORMAL, so the two stay equal.
    /// </summary>
    NORMAL = ErrorView.ERROR_TYPE.NORMAL,
}
