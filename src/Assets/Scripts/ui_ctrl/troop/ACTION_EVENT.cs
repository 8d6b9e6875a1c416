// Action types of the server (ACTION_TYPE numbers) of the troop pop window.
public enum ACTION_EVENT
{
    /// <summary>
    /// Members reuse ACTION_TYPE values, so casting between the two enums keeps the server's
    /// number.
    /// </summary>
    REINFORCE = ACTION_TYPE.REINFORCE,
    RELOCATE_CASTLE = ACTION_TYPE.RANDOM_MOVE_CITY,
    RALLY_WAR = ACTION_TYPE.RALLY_WAR,
    INTERCEPT = 51,
}
