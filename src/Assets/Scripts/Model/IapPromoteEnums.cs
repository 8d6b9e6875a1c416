// Promote types of the iap promotes (1 the theme promote, 2 the normal promote)
public enum IAP_PROMOTE_TYPE
{
    IAP_1 = 1,
    IAP_2 = 2,
    IAP_3 = 3,
}

// Invalid values of the ids
public enum INVALID_VALUE
{
    /// <summary>
    /// Negative, so it cannot collide with any id counted up from zero.
    /// </summary>
    INT64 = -1,
}
