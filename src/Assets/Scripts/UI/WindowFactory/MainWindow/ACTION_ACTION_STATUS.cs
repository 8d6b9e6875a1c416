// Flags the main window adds to an action's status: it can be operated on, or called back.
public enum ACTION_ACTION_STATUS
{
    /// <summary>
    /// Single bits 8 and 9, so they join a status by OR and are tested by AND.
    /// </summary>
    OPER_ACT = 1 << 8,
    RETURN_ACT = 1 << 9,
}
