// Promote types of the iap window, as IAP_PROMOTE_TYPE
public enum iap_promote_type
{
    /// <summary>
    /// Numbers come from IAP_PROMOTE_TYPE, so casting either way keeps them.
    /// </summary>
    THEME = IAP_PROMOTE_TYPE.IAP_1,
    NORMAL = IAP_PROMOTE_TYPE.IAP_2,
}
