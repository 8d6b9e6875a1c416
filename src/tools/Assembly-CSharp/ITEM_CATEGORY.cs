// Item categories of the shop and bag tabs
public enum ITEM_CATEGORY
{
	/// <summary>
	/// NONE is 0, the default; the categories proper run from 1 to 5.
	/// </summary>
	NONE = 0,
	MISC = 1,
	SPEED_UP = 2,
	COMBAT = 3,
	RESOURCE = 4,
	CHEST = 5,
}
