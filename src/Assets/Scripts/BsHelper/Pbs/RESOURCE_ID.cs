/// <summary>
/// Resource ids run from 0 to 5 with GOLD as the zero default. STRONE is spelled as it stands.
/// </summary>
public enum RESOURCE_ID
{
	GOLD = 0,
    FOOD = 1,
    WOOD = 2,
    STRONE = 3,
    ORE = 4,
    GEM = 5,
}
