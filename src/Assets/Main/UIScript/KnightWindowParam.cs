// Keys of the parameters of the knight windows (KnightExp, KnightDetail)
public static class KnightWindowParam
{
    public const string KNIGHT_ID = "knight_id";
    public const string UPGRADE_CALLBACK = "upgrade_callback";
    /// <summary>
    /// Same string as DataKey.RE_POS, and BUTTON and TYPE below match DataKey's too, so either
    /// class's constant reads the same entry.
    /// </summary>
    public const string RE_POS = "re_pos";
    public const string KNIGHT_ITEM_LIST = "knight_item_list";
    public const string KNIGHT_DETAIL = "knight_detail";
    public const string BUTTON = "button";
    public const string TYPE = "type";
}
