// Constants of the forge windows.
public class DefineConst
{
    // resource ids of the player (RESOURCE_ID numbers)
    public enum PLAYER_RESOURCE_TYPE
    {
        /// <summary>
        /// Shares RESOURCE_ID.GOLD's number, so a cast converts either way.
        /// </summary>
        GOLD = RESOURCE_ID.GOLD,
    }
}
