/// <summary>
/// Quest states in ascending order: UNAVAILABLE 0, ONGOING 1, FINISHED 2 and CLAIMED 3. Zero is the
/// default.
/// </summary>
public enum QUEST_STATUS
{
    // unavailable   still cannnt be achieved, base lv not meet
    UNAVAILABLE = 0,
    // ongoing   can be achieved
    ONGOING = 1,
    // achieved and waiting for get reward
    FINISHED = 2,
    //gotReward
    CLAIMED = 3
}
