// Pictures of ICON_TYPE.REPORT_ILLUST
public static class TextureName
{
    /// <summary>
    /// Icon numbers passed with ICON_TYPE.REPORT_ILLUST to DataUtil.GetIconName by the dragon trial
    /// tip.
    /// </summary>
    public const int REPORT_ILLUST_32 = 32;
    public const int REPORT_ILLUST_33 = 33;
}
