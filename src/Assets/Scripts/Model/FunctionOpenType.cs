// Ids of the functions that open step by step (FuncOpenModel).
public enum FunctionOpenType
{
    /// <summary>
    /// The value is set explicitly, so casting BOUNTY to int gives 2 and not its position.
    /// </summary>
    BOUNTY = 2,
}
