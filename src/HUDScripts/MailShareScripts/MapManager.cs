// The map's settings
public static class MapManager
{
    // basic factor ids (GameData.GetBasicFactor)
    public enum BasicFactor
    {
        /// <summary>
        /// A literal basic factor id, not taken from any enum.
        /// </summary>
        MAX_ALLIANCE_MEMBERS = 131,
    }
}
