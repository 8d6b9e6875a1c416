// Buffs of the Get window: how many chests may be opened at once (BUFF_TYPE numbers).
public enum Enum_Buff
{
	/// <summary>
	/// Numbers come from BUFF_TYPE, so casting between the two enums keeps them.
	/// </summary>
	Common_Item_Batch = BUFF_TYPE.OPEN_CRYSTAL_MULTI,
	Additional_Use_Advanced_Item = BUFF_TYPE.OPEN_MATERAIL_MULTI,
}
