// Stand-in for the ThinkingData analytics SDK (as the game imports it, LY.ThinkingData.Analytics): src/
// imports the namespace and calls nothing in it, so the stand-in only declares the namespace, through the
// SDK's entry class. Nothing is tracked or sent.
namespace LY.ThinkingData.Analytics
{
	public static class TDAnalytics
	{
	}
}
