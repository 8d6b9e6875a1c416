// Action types of the server (ActionDetail.m_action_type), by the names the windows use (ACTION_TYPE numbers).
public class ActionType
{
    public const int TYPE_BUILD_UPGRADE = (int)ACTION_TYPE.BUILD_UPGRADE;
    /// <summary>
    /// Same value as TYPE_BUILD_UPGRADE, so either name matches a build-upgrade action.
    /// </summary>
    public const int BUILD = (int)ACTION_TYPE.BUILD_UPGRADE;
    public const int EConstruct = MainModel.ENUM_ACTION_RELATION.SELF;   // its callers pass it to GetActionDetail as the relation: the player's own building action
    public const int TRAIN = (int)ACTION_TYPE.TROOP_TRAIN;
    /// <summary>
    /// City-wall training, kept apart from TRAIN.
    /// </summary>
    public const int TRAIN_CHARIOT = (int)ACTION_TYPE.CITY_WALL_TRAIN;
    public const int MARCH_REINFORCE = (int)ACTION_TYPE.REINFORCE;
    public const int MARCH_SCOUTING = (int)ACTION_TYPE.SCOUT;
    public const int MARCH_ATTACK = (int)ACTION_TYPE.ATTACK;
    /// <summary>
    /// A stronghold collect is the server's occupy action.
    /// </summary>
    public const int STRONG_HOLD_COLLECT = (int)ACTION_TYPE.OCCUPY;
    public const int RALLY = (int)ACTION_TYPE.RALLY_WAR;
    public const int ATTACK_THRONE = (int)ACTION_TYPE.ATTACK_THRONE;
    /// <summary>
    /// Reinforcing the throne, distinct from ATTACK_THRONE.
    /// </summary>
    public const int ACTION_TYPE_THRONE_CITY = (int)ACTION_TYPE.REINFORCE_THRONE;
    /// <summary>
    /// These four are plain numbers, not taken from ACTION_TYPE, so a change in ACTION_TYPE does
    /// not reach them.
    /// </summary>
    public const int REVOLT = 44;
    public const int MARCH_ACCEPT = 45;
    public const int MARCH_RECLAIM = 46;
    public const int MARCH_TRAIN = 47;
}
