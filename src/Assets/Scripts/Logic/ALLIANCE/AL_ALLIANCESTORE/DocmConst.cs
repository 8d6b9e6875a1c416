/// <summary>
/// doc_label 中的文本id
/// </summary>
public class DocmConst
{
    /// <summary>
    /// Value equals the number in the name; the text holds one %s placeholder.
    /// </summary>
    public const int S_LOC_ID_28304 = 28304;    // 联盟拥有数量：%s
}
