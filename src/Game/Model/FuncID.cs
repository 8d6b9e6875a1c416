// Ids of the functions that open step by step (FuncOpenModel).
public class FuncID
{
    /// <summary>
    /// A literal 1, not taken from any enum, so nothing keeps it in step.
    /// </summary>
    public const int SPECIAL_IMPROVE = 1;
}
