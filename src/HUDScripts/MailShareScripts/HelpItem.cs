// A support mail's title and content (MailModel.GetSupportMailInfo)
public struct HelpItem
{
    /// <summary>
    /// A struct, so assigning a HelpItem copies both fields into the new variable.
    /// </summary>
    public string m_title;
    public string m_content;
}
