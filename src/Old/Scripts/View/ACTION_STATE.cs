// The second argument of ActionModel.GetActionDetail: any action that goes on, whoever's it is (the watchtower's
// marches are other players' and their alliances'), so every relation is searched.
public enum ACTION_STATE
{
    /// <summary>
    /// ON_GOING takes the value just past the last relation, MainModel.ENUM_ACTION_RELATION.COUNT,
    /// so it never equals any single relation.
    /// </summary>
    ON_GOING = MainModel.ENUM_ACTION_RELATION.COUNT,
}
