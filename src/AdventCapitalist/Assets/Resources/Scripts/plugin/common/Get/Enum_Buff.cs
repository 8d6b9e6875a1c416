// Buffs of the Get window: how many chests may be opened at once (BUFF_TYPE numbers).
public enum Enum_Buff
{
	Common_Item_Batch = 230,
	Additional_Use_Advanced_Item = 231,
}
