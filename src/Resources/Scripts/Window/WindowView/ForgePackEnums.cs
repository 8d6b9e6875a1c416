// Icon groups of the forge pack icons
public static class ResCategory
{
    /// <summary>
    /// RC_Matter picks the equipment-quality icon group, and MatterId adds extra ids within it.
    /// </summary>
    public const int RC_Matter = (int)ICON_TYPE.EQUIPMENT_QUALITY;
}

// Icon ids of ResCategory.RC_Matter beside the matter levels
public enum MatterId
{
    mi_evolution = 6,
}
