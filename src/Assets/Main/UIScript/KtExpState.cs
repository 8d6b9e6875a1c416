// Pages of the knight exp window
public enum KtExpState
{
    /// <summary>
    /// Being 0, it is also default(KtExpState), the value of an unset field.
    /// </summary>
    POP_WINDOW_PAGE = 0,
}
