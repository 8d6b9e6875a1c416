// Status of a goal of a bounty.
public enum Enum_GoalStatus
{
    /// <summary>
    /// No member is 0, so default(Enum_GoalStatus) is not GS_FINISHED.
    /// </summary>
    GS_FINISHED = 1,
}
