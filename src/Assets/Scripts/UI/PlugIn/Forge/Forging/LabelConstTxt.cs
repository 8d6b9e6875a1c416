// Label ids of the forge windows (DocmData.GetLabel)
public enum LabelConstTxt
{
    /// <summary>
    /// Values are the label ids themselves, so FORGE_TEXT_8 is numbered below FORGE_TEXT_7.
    /// </summary>
    FORGE_TEXT_7 = 49315,
    FORGE_TEXT_8 = 49307,
}
