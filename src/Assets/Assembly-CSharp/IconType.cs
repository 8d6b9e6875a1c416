// Icon groups of the event, forge and iap windows, as ICON_TYPE
public static class IconType
{
    /// <summary>
    /// Given an event type, DataUtil.GetIconName returns that event's icon; given no type, it
    /// returns the default event icon.
    /// </summary>
    public const int TYPE_EVENT_BRIEF = (int)ICON_TYPE.EVENT_TYPE;
    public const int QUALITYBACKGROUD = (int)ICON_TYPE.EQUIPMENT_QUALITY;
    public const int PublicUi = (int)ICON_TYPE.ICON_BG;
}

// Icon ids of IconType.PublicUi
public static class IconSmlType
{
    public const int Big = 32;
    public const int IapEndLineIcon = 33;
}
