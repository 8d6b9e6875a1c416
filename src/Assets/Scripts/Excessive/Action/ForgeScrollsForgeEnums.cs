// Kinds of the chest window ("chest_type_status")
public enum UI_CHEST_TYPE
{
    /// <summary>
    /// Starts at 1, so a default-valued UI_CHEST_TYPE (0) has no name.
    /// </summary>
    MAT = 1,
}

// Help ids of the HelpInfo window ("src_type") for the scroll forge
public enum SourceEnum
{
    /// <summary>
    /// Explicit number, cast to int when passed as src_type.
    /// </summary>
    ScrollForge = 16,
}
