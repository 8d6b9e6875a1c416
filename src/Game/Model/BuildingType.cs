// Kinds of buildings: BuildingAttribute.m_type (the table's a12), and the function types (BUILDING_FUNCTION_TYPE)
// that the windows look buildings up by.
public class BuildingType
{
    // BuildingAttribute.m_type
    public const int NORMAL = 0;
    /// <summary>
    /// m_type values run 0 to 2: NORMAL, WALL_DEF, DECORATION.
    /// </summary>
    public const int WALL_DEF = 1;
    public const int DECORATION = 2;

    // function types
    public const int CENTER = (int)BUILDING_FUNCTION_TYPE.CASTLE;
    public const int EMBASSY = (int)BUILDING_FUNCTION_TYPE.CONSULATE;
    public const int DRILL_GROUND = (int)BUILDING_FUNCTION_TYPE.RALLY_FIELD;
    public const int WATCH_TOWER = (int)BUILDING_FUNCTION_TYPE.WATCH_TOWER;
    /// <summary>
    /// MARKET and MarketType hold the same number, so one switch can't use both as case labels.
    /// </summary>
    public const int MARKET = (int)BUILDING_FUNCTION_TYPE.MARKETPLACE;
    public const int MarketType = (int)BUILDING_FUNCTION_TYPE.MARKETPLACE;
    public const int Barrack = (int)BUILDING_FUNCTION_TYPE.MILITARY_CAMP;
    public const int Hospital = (int)BUILDING_FUNCTION_TYPE.HOSPITAL;
    /// <summary>
    /// HUNTER, Kitchen and THEME_HIGHLANDS are literals rather than BUILDING_FUNCTION_TYPE members,
    /// so a change in that enum does not move them.
    /// </summary>
    public const int HUNTER = 301;
    public const int Kitchen = 302;
    public const int THEME_HIGHLANDS = 303;
}
