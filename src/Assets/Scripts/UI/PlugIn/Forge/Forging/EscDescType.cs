// Esc label ids (DocmData.GetEscLabel) of the forge window.
public enum EscDescType
{
    /// <summary>
    /// Values are not contiguous: each is the label id itself, not an index.
    /// </summary>
    equip = 5,              // a forge chance, as the scroll views show it (GetEscLabel(5, chance))
    equip_quality = 14,     // a material level, as the matter lists show it (GetEscLabel(14, level))
}
