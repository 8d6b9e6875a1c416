// Icon ids of ICON_TYPE.ICON_SMALL_TEXTURE of the dragon skill window.
public class AtlasName
{
    /// <summary>
    /// Passed with ICON_TYPE.ICON_SMALL_TEXTURE to DataUtil.GetIconName: 51 for the full-level
    /// mark, 52 for node backgrounds.
    /// </summary>
    public const int SMALL_TEXTURE_51 = 51;
    public const int SMALL_TEXTURE_52 = 52;
}
