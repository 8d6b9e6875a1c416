// How the research window guides to a quest's completion
public enum Enum_QuestCompleteGuide
{
	/// <summary>
	/// Not in numeric order: buildup (100) and buildup_upgrade (101) come before research (103).
	/// </summary>
	research = 103,
	buildup = 100,
	buildup_upgrade = 101,
	buildup_upgrading = 150,
	research_status = 152,
}
