// Kinds of the report window ("status"), as SYSTEM_MAIL_STATUS
public enum REPORT_STATUS
{
    /// <summary>
    /// No member has the value 0, so a default REPORT_STATUS field matches no named kind.
    /// </summary>
    ALLIANCE_REPORT = 1,
}
