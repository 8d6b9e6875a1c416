// Item ids of the lottery items, as ITEM_ID
public enum ItemType
{
    /// <summary>
    /// EVENT_LOTTERY_SPIN takes the value of ITEM_ID.LOTTERY_STONE, so it can be cast to an item id
    /// and back.
    /// </summary>
    EVENT_LOTTERY_SPIN = ITEM_ID.LOTTERY_STONE,
}
