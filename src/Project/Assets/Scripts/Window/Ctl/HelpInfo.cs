// Help of the dragon windows
public static class HelpInfo
{
    // help ids of the HelpInfo window ("src_type")
    public enum HELP_CONTENT_TYPE
    {
        /// <summary>
        /// The enum is nested, so callers write HelpInfo.HELP_CONTENT_TYPE.DRAGON_SKILL.
        /// </summary>
        DRAGON_SKILL = 12,
    }
}
