// Global settings of the game
public static class GlobalConfig
{
    // basic factor ids (GameData.GetBasicFactor)
    public static class BasicFactorKey
    {
        /// <summary>
        /// Two consecutive ids, 127 and 128, for the broadcast display level and the broadcast
        /// frequency.
        /// </summary>
        public const int BROCASTDISPLAYLV = 127;
        public const int BROCASTFREQUENCY = 128;
    }
}
