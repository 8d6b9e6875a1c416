// Esc colors (UiUtil.GetEnumColor ids) of the tabs.
public enum COLOR_TYPE
{
	/// <summary>
	/// MainView uses it for both colours of its category tab group.
	/// </summary>
	Tab_Top_Normal = 0,
}
