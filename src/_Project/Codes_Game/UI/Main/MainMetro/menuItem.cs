// A button of the main menu bar (MainMetro)
public class menuItem
{
	// index in MainMetroView.m_menu_btn_list ("btn_type")
	public enum MENU_TYPE
	{
		/// <summary>
		/// Values run from 0 without gaps, as indices into a list need.
		/// </summary>
		QUESTS = 0,
		ITEMS = 1,
		ALLIANCE = 2,
		MAIL = 3,
		MORE = 4,
	}
}
