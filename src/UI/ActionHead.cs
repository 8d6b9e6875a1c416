// Action types of the server (ACTION_TYPE numbers) of the city wall.
public enum ActionHead
{
    /// <summary>
    /// GetActionDetail looks up both wall training and wall healing actions with this type.
    /// </summary>
    ATYPE_FORT_TRAINING = ACTION_TYPE.CITY_WALL_TRAIN,
}
