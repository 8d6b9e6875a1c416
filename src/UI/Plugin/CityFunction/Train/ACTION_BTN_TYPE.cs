// The button of a train action (ActionModel.GetActionButtonType, ACTION_BUTTON_TYPE numbers).
public enum ACTION_BTN_TYPE
{
    /// <summary>
    /// Takes its value from ACTION_BUTTON_TYPE.HELP, so the two always hold the same number.
    /// </summary>
    HELP_BTN = ACTION_BUTTON_TYPE.HELP,
}
