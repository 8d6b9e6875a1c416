// Kinds of chest ("chest_type", CHEST_TYPE numbers).
public enum ChestType
{
	/// <summary>
	/// Sent as an int chest_type to the Get window by ForgePackCtl's get crystal button.
	/// </summary>
	FORGE_WIDGET_CHEST = CHEST_TYPE.CRYSTAL,
}
