// Kinds of the Mask window ("status": 1 no loading picture within a second)
public enum MaskStatus
{
    /// <summary>
    /// The only kind declared; default(MaskStatus) is 0, which matches no member.
    /// </summary>
    TYPE_CONNECT = 1,
}
