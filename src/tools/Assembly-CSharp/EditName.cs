// Constants of the EditName window.
public class EditName
{
	// "status": which name the window edits
	public enum EDIT_TITLE
	{
		/// <summary>
		/// 0 is the default, so a default EDIT_TITLE is IC_CHANGE.
		/// </summary>
		IC_CHANGE = 0,
		CASTLE_CHANGE = 1,
	}
}
