// Help ids of the HelpInfo window ("src_type") for the forge
public enum HelpInfoSrcState
{
    /// <summary>
    /// Only the forge info help entry is defined in this enum.
    /// </summary>
    FORGE_INFO = 39,
}
