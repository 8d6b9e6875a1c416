// Chat channels (CHAT_CATEGORY numbers): a report is shared (ReportModel.ShareReport) on the alliance's, the only one listing report rows.
public enum CHANNEL_TYPE
{
    /// <summary>
    /// WORLD carries the CHAT_CATEGORY.ALLIANCE number, so using it selects the alliance channel.
    /// </summary>
    WORLD = CHAT_CATEGORY.ALLIANCE,
}
