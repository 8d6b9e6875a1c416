/// <summary>
/// 设置窗口的页面("status")
/// </summary>
public enum ViewState
{
    /// <summary>
    /// The only value, 0; no other status has a name in this enum.
    /// </summary>
    SETTING_PAGE = 0,
}
