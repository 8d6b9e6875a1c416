// Ids of the basic factors of the equipment.
public class BasicFactorIndex
{
    /// <summary>
    /// An int rather than an enum, so it compares directly with int factor ids.
    /// </summary>
    public const int SLOT = 2;
}
