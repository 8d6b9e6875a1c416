/*
 * 大地图地块数据的字段名与类型定义（MapModel 解析服务器地块数据时使用）
 * */
public class MapUtil
{
	// 地块数据的分段
	public const string MAP_BASIC = "basic";	// 基础数据
	/// <summary>
	/// Holds the string keys of a tile's data sections, the base for ten-thousandth ratios, and
	/// enums whose numbers follow the server's codes. Those codes cover tile type, ownership,
	/// reward and content kind, and city heart. Because the numbers come from the server, members
	/// are not in value order and must not be renumbered.
	/// </summary>
	public const string MAP_WILD = "wild";		// 野地数据
	public const string MAP_WILD_UI = "ui";		// 野地显示：a0 图标，a1 背景

	// 野地剩余量比例的基数（万分比）
	public const float PER_WILD_BASE = 10000f;

	// 地块的服务器类型（m_server_type）
	public enum ETileServerType
	{
		COMMON_TILE = 0,		// 普通地块
		CITY = 1,				// 玩家城市
		RESOURCE_CAMP = 2,		// 资源营地
		RESOURCE_MINE = 4,		// 资源矿 (SVR_WILD_TYPE.MONSTER_NEST: MapNest's nest, its supply reward_list[0], gathered by occupy)
		MONSTER_TERRITORY = 3,	// 怪物巢穴 (SVR_WILD_TYPE.MONSTER: held by nobody)
		UNITED_TOMB = 5,		// 联合墓地
		MANOR = 6,				// 领地
		FIRE_IDOL = 11,			// 火焰神像 (SVR_WILD_TYPE.IDOL: WorldmapTile's idol page)
		CITY_CAPTAIN = 8,		// 都城
		DUI_CITY = 9,			// 据点
		/// <summary>
		/// The VIP city values do not follow size: small is 10, medium is 7, large is 12. Compare
		/// them by member, never by number.
		/// </summary>
		VIP_SMALL_CITY = 10,
		VIP_MEDIUM_CITY = 7,
		VIP_LARGE_CITY = 12,
	}

	// 地块归属（m_belong_type）
	public enum ETileBelongType
	{
		TYPE_SELF = 0,		// 自己 (the views take 0 for the player's own: m_belong_type == 0 && a city is the player's city)
		/// <summary>
		/// UNOWNED is 2 and TYPE_UNION is 1, so the order of members does not follow their values.
		/// </summary>
		UNOWNED = 2,		// 无主
		TYPE_UNION = 1,		// 盟友 (MapNestView takes 1 for an ally's)
		TYPE_FOE = 3,		// 敌人
		TYPE_CONFLICT = 4,	// 交战中
		TYPE_WERID = 5,		// 其他王国
		TYPE_UNKNOWN = 6,
	}

	// 野地奖励获取方式
	public enum ETileRewardGetWay
	{
		FIXED_REWARD = 0,
		RANDOM_REWARD = 1,
	}

	// 野地内容类型
	public enum ETileContentType
	{
		FIXED_RESOURCE = 0,
		VARY_RESOURCE = 1,
	}

	// 是否城心
	public enum ETileCityHeartType
	{
		NO = 0,
		YES = 1,
	}
}
