// "type" of the gift pop window
public enum GIFT_TYPES
{
	/// <summary>
	/// POINTS is 0, so a default GIFT_TYPES is POINTS.
	/// </summary>
	POINTS = 0,
	GIFT = 1,
}
