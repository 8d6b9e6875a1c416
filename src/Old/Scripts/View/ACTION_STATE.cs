// The second argument of ActionModel.GetActionDetail: any action that goes on.
public enum ACTION_STATE
{
    ON_GOING = 0,
}
