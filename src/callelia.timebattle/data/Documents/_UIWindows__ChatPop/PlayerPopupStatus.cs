// Kinds of the player popup ("status")
public enum PlayerPopupStatus
{
    NOT_IN_ALLIANCE = 0,
    IN_ALLIANCE = 1,
}
