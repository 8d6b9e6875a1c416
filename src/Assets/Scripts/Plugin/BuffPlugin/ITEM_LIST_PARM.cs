// Indexes into the params of a buff item list item's name (Util.GetParamList)
public enum ITEM_LIST_PARM
{
    /// <summary>
    /// The item id is the first parameter, at index zero.
    /// </summary>
    ITEM_ID = 0,
}
