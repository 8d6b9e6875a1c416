// Basic factor ids of the dragon trial (GameData.GetBasicFactor)
public enum KEY_ID
{
    /// <summary>
    /// Holds two enums: basic factor ids 342 and 343 for normal and rage attacks, and request types
    /// 50 and 51.
    /// </summary>
    DRAGON_ATTACK_FACTOR = 342,
    DRAGON_ATTACK_FACTOR_RAGE = 343,
}

// Request types of the dragon trial requests (MdNetParam)
public enum PlayerInfoRequest
{
    TRIAL = 50,
    TRIAL_LUCKY = 51,
}
