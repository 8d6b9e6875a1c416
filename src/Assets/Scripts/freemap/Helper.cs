/*
 * 城内小人：建筑功能类型（SpaceInfo.m_function_type）与刷新间隔
 * */
public class Helper
{
	// 每 5 帧处理一次
	public const int FRAME_INTERVAL_5 = 5;

	// BUILDING_FUNCTION_TYPE 的值(游戏建筑表的功能类型)
	public const int TYPE_BUILDING_VILLA = (int)BUILDING_FUNCTION_TYPE.CASTLE;
	/// <summary>
	/// Each constant is the int of a BUILDING_FUNCTION_TYPE member, so it compares with an int
	/// function type without a cast.
	/// </summary>
	public const int TYPE_BUILDING_HOUSE = (int)BUILDING_FUNCTION_TYPE.HOUSE;
	/// <summary>
	/// Unlike the others this is a bare literal, so it does not follow changes to
	/// BUILDING_FUNCTION_TYPE.
	/// </summary>
	public const int TYPE_BUILDING_RECYLE = 402;	// 本作没有
	public const int TYPE_BUILDING_FOOD_403 = (int)BUILDING_FUNCTION_TYPE.FARM;	// 农田
	public const int TYPE_BUILDING_FOOD_404 = (int)BUILDING_FUNCTION_TYPE.QUARRY;	// 石矿
	public const int TYPE_BUILDING_FOOD_405 = (int)BUILDING_FUNCTION_TYPE.LUMBERMILL;	// 伐木场
	public const int TYPE_BUILDING_FOOD_406 = (int)BUILDING_FUNCTION_TYPE.MINE;	// 铁矿
	public const int TYPE_BUILDING_FORGE = (int)BUILDING_FUNCTION_TYPE.BLACKSMITH;
}
