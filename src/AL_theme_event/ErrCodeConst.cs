// The error code of a request that succeeded.
public class ErrCodeConst
{
    /// <summary>
    /// A const, so callers get the value 0 copied in at compile time.
    /// </summary>
    public const int NOERR = 0;
}
