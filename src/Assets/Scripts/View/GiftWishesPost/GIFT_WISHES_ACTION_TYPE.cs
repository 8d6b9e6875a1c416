// Actions of a gift wish
public enum GIFT_WISHES_ACTION_TYPE
{
    /// <summary>
    /// POINT is 0, so an unset value of this enum reads as POINT.
    /// </summary>
    GIFT = 1,   // the "type" GiftSelectMember's callers pass: GIFT_TYPES.GIFT (ShopCtl)
    POINT = 0,  // GIFT_TYPES.POINTS (ThemeEventCtl)
}
