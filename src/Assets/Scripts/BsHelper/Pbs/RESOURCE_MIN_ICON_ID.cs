/// <summary>
/// Icon ids run from 0 to 6. Unlike RESOURCE_ID, FAVOR sits at 5, so GEM is 6 here rather than 5.
/// </summary>
public enum RESOURCE_MIN_ICON_ID
{
    GOLD = 0,
    FOOD = 1,
    WOOD = 2,
    STONE = 3,
    IRON = 4,
    FAVOR = 5,
    GEM = 6,
}
