// Troop categories of the troop table, as TROOP_CATEGORY
public static class TroopsData
{
    /// <summary>
    /// Each constant casts a TROOP_CATEGORY member; Archer maps to REMOTE and Sowar to CAVALRY, so
    /// the names differ from the enum.
    /// </summary>
    public const int InfantryCategory = (int)TROOP_CATEGORY.INFANTRY;
    public const int ArcherCategory = (int)TROOP_CATEGORY.REMOTE;
    public const int SowarCategory = (int)TROOP_CATEGORY.CAVALRY;
    public const int SiegeCategory = (int)TROOP_CATEGORY.SIEGE;
}
