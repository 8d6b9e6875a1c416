// Item functions of the VIP items (ITEM_FUNCTION numbers).
public enum FUNCTION
{
    /// <summary>
    /// Both take ITEM_FUNCTION numbers and follow any change made there.
    /// </summary>
    VIP7 = ITEM_FUNCTION.ACTIVATE_VIP,
    VIP_ADD_POINT = ITEM_FUNCTION.ADD_VIP_POINT,
}
