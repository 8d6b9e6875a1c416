/// <summary>
/// Internal enum with a single member, GEM at 1, so the zero default has no name.
/// </summary>
enum REWARD_BIG_ID
{
    GEM = 1
}
