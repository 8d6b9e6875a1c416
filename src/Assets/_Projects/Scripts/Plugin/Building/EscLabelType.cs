// Esc label ids (DocmData.GetEscLabel) of plain formats.
public class EscLabelType
{
    /// <summary>
    /// Pass these ids to DocmData.GetEscLabel; Format4 is the id right after Format.
    /// </summary>
    public const int Format = 221;
    public const int Format4 = 222;
}
