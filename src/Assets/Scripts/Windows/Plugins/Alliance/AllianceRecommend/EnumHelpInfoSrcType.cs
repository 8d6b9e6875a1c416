// Help source types (HelpModel.GetHelpInfo) of the alliance windows.
public enum EnumHelpInfoSrcType
{
    /// <summary>
    /// allianceTips is 0, the default value of this enum.
    /// </summary>
    allianceTips = 0,
}
