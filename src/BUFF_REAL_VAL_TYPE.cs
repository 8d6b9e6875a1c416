// How DataUtil.GetBuffRewardRealVal rounds a buff's value: all of it.
public enum BUFF_REAL_VAL_TYPE
{
    /// <summary>
    /// BRVT_ALL is 0, so a default value selects this mode.
    /// </summary>
    BRVT_ALL = 0,
}
