/// <summary>
/// Internal enum of reward get modes numbered 0 to 4 without gaps. ALL is the zero default.
/// </summary>
enum REWARD_GET_TYPE
{
    ALL = 0,
    PART = 1,
    ONLY_ONE = 2,
    WINDOW = 3,
    FORGE = 4,
}
