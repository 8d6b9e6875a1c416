/// <summary>
/// Troop categories take implicit values 0 to 3 in declaration order, so inserting a member shifts
/// the values after it.
/// </summary>
public enum REPORT_TROOP_CATEGORY
{
	ground,
	ranged,
	mounted,
	siege
}
