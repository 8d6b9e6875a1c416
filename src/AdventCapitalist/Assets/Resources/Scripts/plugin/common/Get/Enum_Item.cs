// Item functions of the chests of the Get window; Treasure is the id of the key item
public enum Enum_Item
{
	Crystal = 1,
	Item_Directly_Gain = 2,
	Normal_Chest = 3,
	Advanced_Chest = 4,
	Pet_Chest = 5,
	Treasure = 6,
}
