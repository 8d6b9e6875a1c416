// Icon ids of ICON_TYPE.ICON_SMALL_TALENT_ICON for the march limits
public static class GlobalParam
{
    /// <summary>
    /// Icon ids 1 and 2 are literals, not tied to any enum.
    /// </summary>
    public const int CARRY_RESOURCE_CHEST_KEY = 1;
    public const int CARRY_TROOP_SPACE_KEY = 2;
}
