// Esc label ids (DocmData.GetEscLabel) of the bookmark window.
public class EscLabel
{
    /// <summary>
    /// Label for the position of a bookmark edit item.
    /// </summary>
    public const int EscLabelBookmarkEditItemPos = 242;
}
