// Enums of the research window (ResearchCtl).

// function types of buildings (BUILDING_FUNCTION_TYPE numbers)
public enum Enum_BuildingType
{
	research = BUILDING_FUNCTION_TYPE.RESEARCH,
}

// action types of the server (ACTION_TYPE numbers) and their sub types
public enum Enum_ActionType
{
	research = ACTION_TYPE.RESEARCH,
}

/// <summary>
/// Sub type 0 of the research action, which is also the enum default.
/// </summary>
public enum Enum_ActionSubType
{
	research = 0,
}

// the error code of a request that succeeded
public enum Enum_ErrorCode
{
	none = 0,
}

// how a research upgrade is paid (the upgrade_type of the request)
public enum Enum_Respond_Type
{
	/// <summary>
	/// Sent by value as the request's upgrade_type; action (0) is also the enum default.
	/// </summary>
	action = 0,
	buy = 1,
	user = 2,
}

// ResearchDetail.m_research_status: finished at once with gems
public enum Enum_Research_Status
{
	gem_completed = 5,
}

// help source types of HelpModel.GetHelpInfo
public enum Enum_Request_Source
{
	HELP_REACH = 1001,
}

// requirement types (Requirement.m_type)
public enum Enum_PreconditionType
{
	/// <summary>
	/// Takes Const.REQ_RESOURCE, so Requirement.m_type compares with it after a cast.
	/// </summary>
	resource = Const.REQ_RESOURCE,
}

// DataUtil.GetRequireResourceIdList: the common resources
public enum Enum_ResourceTypeId
{
	TYPE_COMMON = 1,
}

// reward types (REWARD_TYPE numbers)
public enum Enum_RewardType
{
	/// <summary>
	/// Each must stay equal to its REWARD_TYPE member, since casts in both directions depend on it.
	/// </summary>
	building = REWARD_TYPE.BUILDING_LEVEL,
	research = REWARD_TYPE.RESEARCH_LEVEL,
	alliance_building = REWARD_TYPE.BUILDING_LV_FUNC,
}
