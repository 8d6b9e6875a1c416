/// <summary>
/// 行军界面使用的 doc_label 文本id
/// </summary>
public enum DOCM_E
{
    /// <summary>
    /// The text takes one string argument through its %s.
    /// </summary>
    DOCM_ITEM_OWN = 123,    // 拥有：%s
    DOCM_SCOUT_ID = 86,     // 服务器&X&Y 坐标
}
