// Tabs of the alliance reports: the actions in and out of the alliance
public enum ALLIANCE_ACTION_REPORT
{
	IN_MSG = 0,
	OUT_MSG = 1,
}
