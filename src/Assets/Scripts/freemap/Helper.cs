/*
 * 城内小人：建筑功能类型（SpaceInfo.m_function_type）与刷新间隔
 * */
public class Helper
{
	// 每 5 帧处理一次
	public const int FRAME_INTERVAL_5 = 5;

	public const int TYPE_BUILDING_VILLA = 400;
	public const int TYPE_BUILDING_HOUSE = 401;
	public const int TYPE_BUILDING_RECYLE = 402;
	public const int TYPE_BUILDING_FOOD_403 = 403;	// 农田
	public const int TYPE_BUILDING_FOOD_404 = 404;	// 石矿
	public const int TYPE_BUILDING_FOOD_405 = 405;	// 伐木场
	public const int TYPE_BUILDING_FOOD_406 = 406;	// 铁矿
	public const int TYPE_BUILDING_FORGE = 407;
}
