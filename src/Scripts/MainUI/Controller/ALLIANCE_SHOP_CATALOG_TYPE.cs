// Catalogs of the alliance store: the shop's item categories (ITEM_CATEGORY, the item table's a1) whose items it may stock
public enum ALLIANCE_SHOP_CATALOG_TYPE
{
	/// <summary>
	/// Members are written out of numeric order; only the values 1 to 4 matter.
	/// </summary>
	ALLIANCE_SHOP_CATALOG_KILL = 3,
	ALLIANCE_SHOP_CATALOG_MISC = 1,
	ALLIANCE_SHOP_CATALOG_BUILD = 2,
	ALLIANCE_SHOP_CATALOG_RES = 4,
}
