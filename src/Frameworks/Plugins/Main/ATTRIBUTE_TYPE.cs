// The second argument of ActionModel.GetActionDetail: any action, for its status.
public enum ATTRIBUTE_TYPE
{
	/// <summary>
	/// Zero is the value MainView passes as that argument when it reads an action's status.
	/// </summary>
	ACTION_STATUS = 0,
}
