// The button of an action of the main window's list (ActionModel.GetActionButtonType, ACTION_BUTTON_TYPE numbers).
public enum ACTION_LIST_BUTTON_TYPE
{
    /// <summary>
    /// Values equal ACTION_BUTTON_TYPE's, so GetActionButtonType's result compares after a cast.
    /// </summary>
    OPER = ACTION_BUTTON_TYPE.SPEED_UP,
    CALL_BACK = ACTION_BUTTON_TYPE.RECALL,
}
