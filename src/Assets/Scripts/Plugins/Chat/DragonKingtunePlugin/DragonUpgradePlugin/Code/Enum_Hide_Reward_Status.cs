// Why a reward tip was taken off: an older one came back.
public enum Enum_Hide_Reward_Status
{
    /// <summary>
    /// A removed status equal to this makes PopTipsCtl's OK callback send svr_return_to_old_svr.
    /// </summary>
    BACK_OLD_REASON = 1,
}
