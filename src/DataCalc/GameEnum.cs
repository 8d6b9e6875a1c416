// Enums of the game's tables.
public class GameEnum
{
    // the fields of a buff of GameBaseData.Buff.list
    public enum BuffParam
    {
        UNIQUE_ID = 0,
        VALUE = 1,
        /// <summary>
        /// Index 2 is not named; DST_TYPE is the fourth field of a buff entry.
        /// </summary>
        DST_TYPE = 3,
    }
}
