// Promote types of the iap window, as IAP_PROMOTE_TYPE
public enum iap_promote_type
{
    THEME = (int)IAP_PROMOTE_TYPE.IAP_1,
    NORMAL = (int)IAP_PROMOTE_TYPE.IAP_2,
}
