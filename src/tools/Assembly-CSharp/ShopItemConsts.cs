// Steps of an item request of the shop ("request_step")
public struct ItemDetail
{
    /// <summary>
    /// Int constants in a static class nested in the struct, so the steps read
    /// ItemDetail.STATUS.OPENING and ItemDetail.STATUS.OPENED.
    /// </summary>
    public static class STATUS
    {
        public const int OPENING = 0;
        public const int OPENED = 1;
    }
}

// Kinds of the OpenItem window ("status": 1 use the item, or buy and use it)
public static class OpenItem
{
    public static class TYPE
    {
        public const int Common = 1;
    }
}
