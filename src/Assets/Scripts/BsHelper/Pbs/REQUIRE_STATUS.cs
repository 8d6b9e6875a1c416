/// <summary>
/// LACK is an alias of NOT_ENOUGH, so both equal 0, and ToString on 0 may give either name.
/// </summary>
public enum REQUIRE_STATUS
{
    NOT_ENOUGH = 0,
    ENOUGH = 1,
    LACK = NOT_ENOUGH,
}
