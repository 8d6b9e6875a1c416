// Whether the Get window shows one chest type or a list
public enum Enum_Chest_Type_Status
{
	/// <summary>
	/// Zero, so a default-initialized status means a single chest type.
	/// </summary>
	Chest_Type = 0,
	Chest_Type_List = 1,
}
