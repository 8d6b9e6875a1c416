// Parameters in the name of a buff list item's button (Util.GetParamList), in BuffView's order: id, brief type, title sid
public enum BUFF_LIST_ITEM_PARM
{
	/// <summary>
	/// Values are positions in the list Util.GetParamList returns.
	/// </summary>
	BUFF_TYPE = 0,
	BRIEF_TYPE = 1,
	TITLE_SID = 2,
}
