// Request types of the notify requests (MdNetParam)
public static class MdConst
{
    /// <summary>
    /// A plain int, so it compares directly with a notify request's type.
    /// </summary>
    public const int NTF_ALLIANCE_CHAT = 52;
}
