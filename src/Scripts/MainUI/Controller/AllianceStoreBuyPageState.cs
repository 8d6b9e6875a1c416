// Pages of the alliance store's buy window ("page_state")
public enum AllianceStoreBuyPageState
{
	/// <summary>
	/// default(AllianceStoreBuyPageState) is 0, the chancellor page, not the buy page.
	/// </summary>
	PAGE_STATE_BUY = 1,			// a member buys with loyalty: the view's member page (1)
	PAGE_STATE_CHANCELLOR = 0,	// the leaders stock the store with the alliance's funds: its manage page (0)
}
