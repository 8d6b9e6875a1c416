// Kinds of forge material (Matter type)
public enum FORGE_MATERIAL_TYPE
{
	/// <summary>
	/// Zero is the normal material; 1 to 4 are crystal kinds.
	/// </summary>
	NORMAL_FROGE_MATERIAL = 0,
	ICE_CRYSTAL = 1,
	WIND_CRYSTAL = 2,
	FIRE_CRYSTAL = 3,
	THUNDER_CRYSTAL = 4,
}
