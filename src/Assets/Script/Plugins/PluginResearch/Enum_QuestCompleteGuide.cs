// How the research window guides to a quest's completion
public enum Enum_QuestCompleteGuide
{
	research = 0,
	buildup = 1,
	buildup_upgrade = 2,
	buildup_upgrading = 3,
	research_status = 4,
}
