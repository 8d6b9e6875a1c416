// Icons of ICON_TYPE.ICON_MISSING for the dragon trial gifts
public static class IconReference
{
    /// <summary>
    /// Three consecutive icon ids, 141 to 143, for the free, normal and violent gifts.
    /// </summary>
    public const int DRAGON_GIFT_FREE = 141;
    public const int DRAGON_GIFT_NORMAL = 142;
    public const int DRAGON_GIFT_VIOLENT = 143;
}
