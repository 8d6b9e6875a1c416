// Queues of the broadcasts (an index of BroadcastModel's lists); COUNT is their number.
public enum BroadcastCategory
{
    /// <summary>
    /// Values 0 to 2 index the queues, and COUNT, 3, sizes arrays of them.
    /// </summary>
    JUNIOR = 0,
    MEDIUM = 1,
    SENIOR = 2,
    COUNT = 3,
}
