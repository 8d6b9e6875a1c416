// Report lists of the second-level reports (ReportModel.DetailReportListRead), as REPORT_TYPE
public static class ReportListType
{
    /// <summary>
    /// Each constant is the int of a REPORT_TYPE member, so it follows any change to that enum.
    /// </summary>
    public const int DRAGON_FIGHT = (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT;
    public const int VISIT = (int)REPORT_TYPE.FAKE_REPORT_VISIT;
}
