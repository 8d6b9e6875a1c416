/*
 * 界面里拼接用的字符串
 * */
public class StringDefines
{
	/// <summary>
	/// A one-character string rather than a char, so it concatenates with strings directly.
	/// </summary>
	public const string SLASH = "/";
	// 联盟职位列表项（点击事件 _d_pos_item）
	public const string POS_ITEM = "pos_item";
}
