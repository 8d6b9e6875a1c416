/// <summary>
/// 插件窗口的页面状态("status" / "page_status")
/// </summary>
public enum EnumPluginStatus
{
    /// <summary>
    /// clear is 0, so a new status field starts as clear.
    /// </summary>
    clear = 0,
    open = 1,
    other_state_1 = 2,
}
