// Kinds of the report window ("status")
public static class SYSTEM_MAIL_STATUS
{
    /// <summary>
    /// Values of the window's "status" parameter: 0 for reports, 1 for alliance.
    /// </summary>
    public const int REPORT = 0;
    public const int ALLIANCE = 1;
}

// Invalid reasons of a report (ReportDetail.m_result)
public static class REPORT_INVALID_REASON
{
    /// <summary>
    /// Zero means the report is valid; 36 is the result code for a missing hero.
    /// </summary>
    public const int NoInvalid = 0;
    public const int NoHero = 36;
}

// Report lists of the second-level reports (ReportModel.DetailReportListRead), as REPORT_TYPE
public static class SYSTEM_MAIL_TYPE
{
    /// <summary>
    /// These are casts of REPORT_TYPE members, so they track that enum. Being const int, they can
    /// be used as switch cases.
    /// </summary>
    public const int RESOURCE = (int)REPORT_TYPE.OCCUPY;
    public const int TRANSPORT = (int)REPORT_TYPE.TRANSPORT;
}

// Wild kinds of a report's target (m_target_wild_type)
public static class WILD_KIND
{
    /// <summary>
    /// Taken from SVR_WILD_TYPE, so it matches the server's wild type numbers.
    /// </summary>
    public const int NEST = (int)SVR_WILD_TYPE.MONSTER_NEST;
}

// Indexes into a report's resource list, by resource id
public enum RESOURCE
{
    /// <summary>
    /// Gold sits at index 0 of the resource list.
    /// </summary>
    GOLD = 0,
}
