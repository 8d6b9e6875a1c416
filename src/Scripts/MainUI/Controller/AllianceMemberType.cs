// Member lists of AllianceModel.GetAllianceMemberList
public enum AllianceMemberType
{
	/// <summary>
	/// 0 selects the whole member list, the only kind defined here.
	/// </summary>
	ALLIANCE_MEMBER_ALL = 0,
}
