// Esc label ids (DocmData.GetEscLabel): a number with a percent sign, a mixed string.
public enum ESC
{
    /// <summary>
    /// Cast each value to int when passing it to DocmData.GetEscLabel.
    /// </summary>
    ESC_NUM_PERCENT = 5,
    ESC_MIXED_STRING = 245,
}
