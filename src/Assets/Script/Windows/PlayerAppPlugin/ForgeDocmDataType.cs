// Help source types (HelpModel.GetHelpInfo) of the forge windows.
public enum ForgeDocmDataType
{
	/// <summary>
	/// Sent as src_type 36 by the forge pack's help button.
	/// </summary>
	FORGE_PACK_HELP = 36,
}
