// Types of the forge filter's rows, and the ids of their choices.
public class FilterContentType
{
    // rows, in the order they show
    public const int TYPE_POS = 0;
    /// <summary>
    /// Row types and choice ids overlap in value, so a choice id means nothing without its row's
    /// type.
    /// </summary>
    public const int TYPE_TREANSURE = 1;
    public const int TYPE_STATUS = 2;

    // equipment parts (equipment_parts ids), 0 for all
    public const int POS_ALL = 0;
    public const int POS_GUARD = 5;

    // buff attributes (buff_equip_func ids), 0 for all
    public const int TREANSURE_ALL = 0;
    public const int TREANSURE_NULL = 1;
    public const int TREANSURE_FULL_SCREEN = 12;

    /// <summary>
    /// The status row has no zero "all" choice; its ids start at 1.
    /// </summary>
    public const int STATUS_CAN_FORGE = 1;
    public const int STATUS_CAN_NOT_FORGE = 2;
}
