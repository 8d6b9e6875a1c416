/// <summary>
/// Two reward get ways: DRAW is 0 and the default, and ATTACK is 1.
/// </summary>
public enum REWARD_GET_WAY
{
    DRAW = 0,
    ATTACK = 1,
}
