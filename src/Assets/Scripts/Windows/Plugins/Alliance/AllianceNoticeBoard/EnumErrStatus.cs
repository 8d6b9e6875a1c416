// "status" of the Error window (ErrorView.ERROR_TYPE numbers).
public enum EnumErrStatus
{
    /// <summary>
    /// show takes the number of ErrorView.ERROR_TYPE.NORMAL, so a cast between the two keeps it.
    /// </summary>
    show = ErrorView.ERROR_TYPE.NORMAL,
}
