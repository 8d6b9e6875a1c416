// Esc label ids (DocmData.GetEscLabel) of the forge window.
public enum EscDescType
{
    equip = 211,
    equip_quality = 212,
}
