// "btn_type" of the alliance recommend window's buttons.
public enum EnumAllianceButtonRootTrans
{
    /// <summary>
    /// alliance is 0, the value an unset btn_type holds.
    /// </summary>
    alliance = 0,
}
