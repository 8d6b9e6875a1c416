// Rank lists of the rank window
public enum EnumRankType
{
	AllianceForce = 0,
	KingdomKill = 1,
}
