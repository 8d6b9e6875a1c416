/// <summary>
/// Reward progress in ascending order: NOT_FINISH 0, FINISHED 1 and CLAIMED 2. CLAIMED is 2 here
/// but 3 in QUEST_STATUS.
/// </summary>
public enum REWARD_GET_STATUS
{
    NOT_FINISH = 0,
    FINISHED = 1,
    CLAIMED = 2,
}
