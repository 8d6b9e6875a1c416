/// <summary>
/// Two tabs: MAIL is 0 and the default, and REPORT is 1.
/// </summary>
public enum REPORT_MAIL_TAB
{
    MAIL = 0,
    REPORT = 1,
}
