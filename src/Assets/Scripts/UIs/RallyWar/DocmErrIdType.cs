/// <summary>
/// doc_err_info 中的集结错误id
/// </summary>
public enum DocmErrIdType
{
    /// <summary>
    /// Ids run 1301 to 1304 without gaps; each keys one rally error message in doc_err_info.
    /// </summary>
    ERR_ID_ACTION_RALLY_NEED_ALLIANCE_RALLY_FIELD = 1301,   // 需要集结场
    ERR_ID_ACTION_RALLY_OUT_OF_CONGREGATION = 1302,         // 超出集结范围
    ERR_ID_ACTION_RALLY_NEED_ALLIANCE_CONSULATE = 1303,     // 需要大使馆
    ERR_ID_ACTION_RALLY_PLACE_TOO_FAR_AWAY = 1304,          // 目标太远
}
