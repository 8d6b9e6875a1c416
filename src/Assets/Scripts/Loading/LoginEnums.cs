// Error codes of the login answers that send the player back to the login window
public enum SEVERITY_CODE
{
    /// <summary>
    /// Explicit numbers 1001 to 1004, so casting to int gives the code itself.
    /// </summary>
    USER_HOST_VER_OUT_DATE = 1001,
    USER_ID_VER_OUT_DATE = 1002,
    LOGIN_ID_LOCK = 1003,
    LOGIN_NOT_EXIST = 1004,
}

// Ages of the player (PlayerModel.Age)
public enum PLAYER_AGE
{
    MARCH = 1,
}
