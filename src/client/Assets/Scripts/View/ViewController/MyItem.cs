// Items of the player's windows
public static class MyItem
{
    // item ids, as ITEM_ID
    public enum Item
    {
        /// <summary>
        /// The dimension door is the base random-move item id.
        /// </summary>
        ITEM_DIMENSIONDOOR = ITEM_ID.BASE_RANDOM_MOVE,
    }
}
