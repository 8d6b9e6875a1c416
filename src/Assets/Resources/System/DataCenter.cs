/// <summary>
/// 玩家主城数据（UserData.GetBaseJson）中的字段名
/// </summary>
public class DataCenter
{
    /// <summary>
    /// Same string as Table.COLUMN_PRODUCTION, though here it names a base-data field.
    /// </summary>
    public const string KEY_PRODUCTION = "production";      // 各资源产量信息 { 资源id : [产量, 消耗, 容量] }
}
