// The activity the titles of the manor belong to.
public enum ActivityType
{
    /// <summary>
    /// NONE is zero, so an unset value reads as belonging to no activity.
    /// </summary>
    ACTIVITY_NONE = 0,
    ACTIVITY_THRONE = 1,
    ACTIVITY_CITADEL = 2,
}
