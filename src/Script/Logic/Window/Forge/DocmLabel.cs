/// <summary>
/// 锻造界面使用的 doc_label 文本id
/// </summary>
public enum DocmLabel
{
    /// <summary>
    /// Label ids, cast to int for DocmData.GetLabel, for the forge's ownership filter toggle.
    /// </summary>
    FILTER_HAS = 48101,         // 只显示拥有的
    FILTER_NOT_HAVE = 48102,    // 显示全部
}
