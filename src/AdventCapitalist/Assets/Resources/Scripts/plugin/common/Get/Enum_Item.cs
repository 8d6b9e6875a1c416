// Item functions of the chests of the Get window; Treasure is the id of the key item
public enum Enum_Item
{
	/// <summary>
	/// Mixes literals with ITEM_FUNCTION numbers; two members with equal values would be the same
	/// value.
	/// </summary>
	Crystal = 1,
	Item_Directly_Gain = 2,
	Normal_Chest = ITEM_FUNCTION.ADD_EQUIP_CRYSTAL,
	Advanced_Chest = ITEM_FUNCTION.ADD_EQUIP_MATERIAL,
	Pet_Chest = ITEM_FUNCTION.MONSTER_CHEST,
	Treasure = 6,
}
