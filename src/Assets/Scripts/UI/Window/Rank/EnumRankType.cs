// Rank lists of the rank window
public enum EnumRankType
{
	/// <summary>
	/// Declared out of numeric order: AllianceForce is 100, KingdomKill 1.
	/// </summary>
	AllianceForce = 100,
	KingdomKill = 1,
}
