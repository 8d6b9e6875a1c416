// Action types of the server (ACTION_TYPE numbers) of the speed-up window.
public enum Action_Type
{
	/// <summary>
	/// Members copy ACTION_TYPE values, so casting between the two enums keeps the number.
	/// </summary>
	REINFORCE = ACTION_TYPE.REINFORCE,
	THRONE_REINFORCE = ACTION_TYPE.REINFORCE_THRONE,
	THRONE_BACK = 48,
}
