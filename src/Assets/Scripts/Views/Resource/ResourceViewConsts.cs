// Label ids of the resource windows (DocmData.GetEscLabel)
public static class PARAM_ID
{
    /// <summary>
    /// LONG_ESC_LABEL stands apart from the 38004 to 38007 run that the resource labels use.
    /// </summary>
    public const int LONG_ESC_LABEL = 4;
    public const int RESOURCE_OWN_DESC = 38004;
    public const int RESOURCE_SELF_PRO = 38005;
    public const int RESOURCE_TOTAL_PRO = 38006;
    public const int RESOURCE_TOTAL_CAP = 38007;
}

// Colors of the resource tabs (UiUtil.GetEnumColor)
public enum ITEMTYPE
{
    /// <summary>
    /// NONE is 0, the default value of an ITEMTYPE.
    /// </summary>
    NONE = 0,
}
