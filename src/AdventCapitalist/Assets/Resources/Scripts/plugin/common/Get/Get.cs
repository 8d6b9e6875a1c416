// Constants of the Get window.
public class Get
{
	// "chest_type" (Enum_Chest numbers)
	public enum GetType
	{
		/// <summary>
		/// Cast from Enum_Chest, so its number equals that of Crystal_Chest.
		/// </summary>
		EquipCrystalMaterial = Enum_Chest.Crystal_Chest,
	}
}
