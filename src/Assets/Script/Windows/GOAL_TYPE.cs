// Help ids of the HelpInfo window ("src_type") for the dragon
public enum GOAL_TYPE
{
    /// <summary>
    /// An explicit value, so it stays 25 however members are added.
    /// </summary>
    DRAGON_STAR_MAX_NUM = 25,
}
