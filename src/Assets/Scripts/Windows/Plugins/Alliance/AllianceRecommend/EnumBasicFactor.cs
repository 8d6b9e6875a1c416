// Ids of the basic factors of the alliance (GameData.GetBasicFactor).
public enum EnumBasicFactor
{
    /// <summary>
    /// The member's number, 341, is the factor id passed to the lookup.
    /// </summary>
    AllianceCreateLevel = 341,
}
