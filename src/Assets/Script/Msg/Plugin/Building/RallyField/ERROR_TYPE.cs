// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum ERROR_TYPE
{
    /// <summary>
    /// Equal to ErrorView.ERROR_TYPE.NORMAL, so it casts straight into the window's status.
    /// </summary>
    ERROR = ErrorView.ERROR_TYPE.NORMAL,
}
