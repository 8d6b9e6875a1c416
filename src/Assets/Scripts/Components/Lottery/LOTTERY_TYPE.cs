/// <summary>
/// Lottery kinds with explicit values NORMAL 1 and ACTIVE 2, so zero matches neither.
/// </summary>
public enum LOTTERY_TYPE
{
    NORMAL = 1,
    ACTIVE = 2
};
