// Tabs of the forge bag: all, then the equipment positions (EquipmentType numbers)
public enum EquipTypeStatus
{
	/// <summary>
	/// All is zero, and the remaining tabs follow the equipment positions one to five.
	/// </summary>
	All = 0,
	Head = 1,
	Chest = 2,
	Leg = 3,
	Weapon = 4,
	Widget = 5,
}
