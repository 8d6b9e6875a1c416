// Buffs the collect effects show (BUFF_TYPE numbers).
public enum BUFF
{
	/// <summary>
	/// QUICK_EXP carries BUFF_TYPE.LORD_EXP_ADD's number, so a cast between the two enums keeps the
	/// value.
	/// </summary>
	QUICK_EXP = BUFF_TYPE.LORD_EXP_ADD,
}
