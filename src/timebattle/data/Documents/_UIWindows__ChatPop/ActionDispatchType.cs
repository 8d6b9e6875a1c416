// Action types of the server (ACTION_TYPE numbers) of the chat pop menu.
public enum ActionDispatchType
{
	/// <summary>
	/// Takes its number from ACTION_TYPE.RANDOM_MOVE_CITY, so the two compare equal after a cast.
	/// </summary>
	POLITICAL_MOVE = ACTION_TYPE.RANDOM_MOVE_CITY,
}
