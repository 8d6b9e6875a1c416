// Kinds of chest of the Get window
public enum Enum_Chest
{
	/// <summary>
	/// Numbering starts at 1, so the default value 0 names no chest.
	/// </summary>
	Normal_Chest = 1,
	Advanced_Chest = 2,
	Crystal_Chest = 3,
	Boss_Chest = 4,
	Pet_Chest = 5,
	Import_Chest = 6,
}
