// Display types of a help info (LevelHelpInfo.m_display_type)
public enum HelpInfoDisplayType
{
    /// <summary>
    /// No member is zero, so default(HelpInfoDisplayType) matches neither name.
    /// </summary>
    COMMON = 1,
    COMBI = 2,
}
