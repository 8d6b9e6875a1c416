// Pages of the alliance store's buy window ("page_state")
public enum AllianceStoreBuyPageState
{
	PAGE_STATE_BUY = 0,
	PAGE_STATE_CHANCELLOR = 1,
}
