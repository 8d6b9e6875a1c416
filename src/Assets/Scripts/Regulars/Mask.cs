// The Mask window
public static class Mask
{
    // kinds of the mask ("status": 1 no loading picture within a second)
    public enum MaskStatus
    {
        /// <summary>
        /// There is no zero member, so default(MaskStatus) is not a named kind.
        /// </summary>
        WAIT = 1,
    }
}
