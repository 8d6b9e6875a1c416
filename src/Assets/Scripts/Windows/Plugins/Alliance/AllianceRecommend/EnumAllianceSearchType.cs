// Which alliances the search lists
public enum EnumAllianceSearchType
{
	/// <summary>
	/// all is 0, so an unset search type falls back to all.
	/// </summary>
	all = 0,
	verifying = 1,
	no_verifying = 2,
}
