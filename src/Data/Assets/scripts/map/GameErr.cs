/// <summary>
/// doc_err_info 中的王座错误id
/// </summary>
public enum GameErr
{
	/// <summary>
	/// The numbers are the error ids themselves, so they must keep matching that table.
	/// </summary>
	THRONE_DISTANCE_LIMIT = 1401,   // 超出行军距离
	THRONE_STATION_FULL = 1402,     // 驻守已满
}
