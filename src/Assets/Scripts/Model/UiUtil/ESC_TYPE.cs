// Esc label ids (DocmData.GetEscLabel) of the rewards.
public class ESC_TYPE
{
    /// <summary>
    /// Declared const, so it can be used as a case label in a switch on label ids.
    /// </summary>
    public const int ITEM_LV = 241;
}
