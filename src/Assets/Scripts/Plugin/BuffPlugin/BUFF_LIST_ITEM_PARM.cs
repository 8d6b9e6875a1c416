// Parameters in the name of a buff list item's button (Util.GetParamList)
public enum BUFF_LIST_ITEM_PARM
{
	BRIEF_TYPE = 0,
	BUFF_TYPE = 1,
	TITLE_SID = 2,
}
