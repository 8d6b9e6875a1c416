// Pages of the hospital heal window ("status")
public enum VIEW_STATUS
{
    /// <summary>
    /// No member is 0, so default(VIEW_STATUS) names no page.
    /// </summary>
    HEALING = 1,
}
