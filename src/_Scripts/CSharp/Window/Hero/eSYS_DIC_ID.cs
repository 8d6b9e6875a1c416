// Esc label ids (DocmData.GetEscLabel) of the hero's equipment.
public class eSYS_DIC_ID
{
    /// <summary>
    /// Plain int constants, passed wherever an int label id is expected.
    /// </summary>
    public const int EQUIP_REQUIRE_LEVEL = 243;
    public const int REQUIRE_LEVEL = 244;
}
