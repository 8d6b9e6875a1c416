// Pages of the WebPageHelp window ("status")
public enum HELP_VIEW_STATE
{
    /// <summary>
    /// WEB is 0, so default(HELP_VIEW_STATE) is the WEB page.
    /// </summary>
    WEB = 0,
    PRIVACY_POLICY = 1,
}
