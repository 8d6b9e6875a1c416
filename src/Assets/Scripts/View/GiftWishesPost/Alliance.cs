// Constants of the alliance.
public class Alliance
{
    // positions of a member (ALLIANCE_POSITION numbers): the highest
    public enum Position
    {
        /// <summary>
        /// MAX takes the number of ALLIANCE_POSITION.CHANCELLOR, so the two match after a cast.
        /// </summary>
        MAX = ALLIANCE_POSITION.CHANCELLOR,
    }
}
