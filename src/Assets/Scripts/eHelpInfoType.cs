// Help source types (HelpModel.GetHelpInfo) of the scroll design window.
public enum eHelpInfoType
{
	/// <summary>
	/// Only 37 has a name here, so any other number cast to this enum prints as a plain number.
	/// </summary>
	e_help_scrolls_design = 37,
}
