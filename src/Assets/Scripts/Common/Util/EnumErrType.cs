// Result of Util.CheckInputName
public enum EnumErrType
{
	/// <summary>
	/// Returned by CheckInputName and CheckInputNickName when every check passes.
	/// </summary>
	none = 0,
	name_empty_err = 1,
	name_short_err = 2,
	name_sp_char_err = 3,
	empty = 1,				// the empty name (AllianceCreateCtl), as name_empty_err
}
