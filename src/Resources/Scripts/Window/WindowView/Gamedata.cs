/// <summary>
/// 装备数据定义
/// </summary>
public class Gamedata
{
	// 装备类别（GameEquipment.m_category）
	public static class EquipmentCategory
	{
		/// <summary>
		/// Nested constants; compare GameEquipment.m_category with
		/// Gamedata.EquipmentCategory.ec_soul.
		/// </summary>
		public const int ec_soul = 1;       // 灵魂装备
	}
}
