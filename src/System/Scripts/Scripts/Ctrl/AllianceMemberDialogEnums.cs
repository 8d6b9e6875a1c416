// Kinds of the Error window ("status": 0 a plain message)
public enum ScreenErrorBgType
{
    /// <summary>
    /// Zero, the default value, is the only background type named.
    /// </summary>
    kScreenErrorBgTypeFull = 0,
}

// Error codes of the alliance member dialog (NetProtocol.GetErrCode, DocmData.GetErrorDesc)
public enum kErrorCode
{
    /// <summary>
    /// OK is zero; kWithOutMarchDistance, at 10185, lies outside the run from 10201 to 10205.
    /// </summary>
    OK = 0,
    kWithOutEmbassy = 10201,
    kWithOutRallyField = 10202,
    kNewHandProcectedInRelief = 10203,
    kMarchLimit = 10204,
    kAlreadyInEscort = 10205,
    kWithOutMarchDistance = 10185,
}

// Kinds of the ViewTileDialog window ("type"), as MARCH_TYPE
public enum kViewTileDialogType
{
    /// <summary>
    /// Copies MARCH_TYPE.TRANSPORT, so it compares equal to the "type" value after a cast.
    /// </summary>
    kTransport = MARCH_TYPE.TRANSPORT,
}

// March types of the march windows ("type"), as MARCH_TYPE
public enum kMarchType
{
    /// <summary>
    /// kEscort carries the number of MARCH_TYPE.REINFORCE.
    /// </summary>
    kEscort = MARCH_TYPE.REINFORCE,
}

// Buff ids of the march buffs (BuffModel.GetTotalBuff)
public enum kBuffType
{
    /// <summary>
    /// Buff id 188; kBasicFactor.kMarchDistance is a separate id, 81.
    /// </summary>
    kAllMarchDistance = 188,
}

// Basic factor ids (GameData.GetBasicFactor)
public enum kBasicFactor
{
    kMarchDistance = 81,
}

// Action types of the actions (ActionModel.GetActionDetailList)
public enum kActionType
{
    /// <summary>
    /// Action type 30, passed to ActionModel.GetActionDetailList.
    /// </summary>
    kInEscort = 30,
}

// Building functions (BuildingModel.GetMaxLevelByFunction)
public enum kBuildingFunc
{
    kDorm = 9,
    kAgency = 10,
}

// Pages of the ImproveMarchNum window ("status")
public enum ImproveMarchNumStatus
{
    /// <summary>
    /// Zero is both the first page and the default value.
    /// </summary>
    LABOR_ROOM = 0,
}

// The player's new hand alliance state (PlayerDetail.m_newhand_alliance_status)
public enum NewHandAllianceStatus
{
    /// <summary>
    /// Only the value 1 is named; zero and other states match no member.
    /// </summary>
    kInAlliance = 1,
}
