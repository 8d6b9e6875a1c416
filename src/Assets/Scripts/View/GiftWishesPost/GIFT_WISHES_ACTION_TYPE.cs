// Actions of a gift wish
public enum GIFT_WISHES_ACTION_TYPE
{
    GIFT = 0,
    POINT = 1,
}
