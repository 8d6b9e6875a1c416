// Report categories (ReportDetail.m_category, as REPORT_CATEGORY: the player's own attack, the attack on him);
// Aid is the troop category of the wall's traps a report lists (as ETroopType.TROOP_CITYWALL)
public enum Category
{
	/// <summary>
	/// The values are explicit and out of declaration order (1, 5, 2), so casts from int must use
	/// the numbers, not the positions.
	/// </summary>
	Attack = 1,
	Aid = 5,
	Defence = 2,
}
