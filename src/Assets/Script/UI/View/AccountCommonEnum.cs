// Enums of the account windows.
public class AccountCommonEnum
{
	// the page of the account input window ("page_state")
	public enum AccountOption
	{
		/// <summary>
		/// Consecutive from 0, so page_state can be kept as a plain int.
		/// </summary>
		CREATE_ACCOUNT = 0,
		FORGET_PASSWORD = 1,
		LOG_ACCOUNT = 2,
		CHANGE_LOG_ACCOUNT = 3,
		BINGDING_ACCOUNT = 4,
	}
}
