// Kinds of the player popup ("status"; ChatPopView: 0 in the alliance, 1 outside it)
public enum PlayerPopupStatus
{
    NOT_IN_ALLIANCE = 1,
    /// <summary>
    /// In-alliance is 0, the enum's default value.
    /// </summary>
    IN_ALLIANCE = 0,
}
