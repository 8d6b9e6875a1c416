// Shops of the alliance store
public enum AllianceShopInfo
{
	/// <summary>
	/// 0 is the basic shop, which is also what an unset field of this enum holds.
	/// </summary>
	ALLIANCE_SHOP_BASIC = 0,
	ALLIANCE_SHOP_DECORATE = 1,
}
