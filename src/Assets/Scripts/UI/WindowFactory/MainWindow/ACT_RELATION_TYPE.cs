// Whose actions ActionModel.GetActionDetailListByRelation gives (MainModel.ENUM_ACTION_RELATION numbers): the player's own.
public enum ACT_RELATION_TYPE
{
    /// <summary>
    /// NONE still carries ENUM_ACTION_RELATION.SELF's number.
    /// </summary>
    NONE = MainModel.ENUM_ACTION_RELATION.SELF,
}
