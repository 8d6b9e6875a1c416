/// <summary>
/// 服务器表名与表中的列名
/// </summary>
public class Table
{
    /// <summary>
    /// Takes its value from DataLookupsDef, so it follows any change made there.
    /// </summary>
    public const string SVR_CITY_LIST = DataLookupsDef.SVR_CITY_LIST;

    public const string COLUMN_RESOURCE = "resource";       // 城市资源数量
    public const string COLUMN_PRODUCTION = "production";   // 城市资源产量信息
}
