// Basic factor ids of the dragon trial (GameData.GetBasicFactor)
public enum KEY_ID
{
    DRAGON_ATTACK_FACTOR = 129,
    DRAGON_ATTACK_FACTOR_RAGE = 130,
}

// Request types of the dragon trial requests (MdNetParam)
public enum PlayerInfoRequest
{
    TRIAL = 50,
    TRIAL_LUCKY = 51,
}
