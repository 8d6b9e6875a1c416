// Label ids of the chat window (DocmData.GetLabel)
public static class LABELID
{
    /// <summary>
    /// Consecutive ids, 49304 and 49305, both passed to DocmData.GetLabel.
    /// </summary>
    public const int WORLD_CHAT = 49304;
    public const int CHAT_TRANSLATE_BACK_TO_RAW = 49305;
}

// Share types of an assistance chat (ChatDetail.m_share_assistance_type: 0 none)
public enum SHARE_ASSISTANCE_TYPE
{
    /// <summary>
    /// Zero is the enum's default, so an unset share type reads as CLOSED.
    /// </summary>
    CLOSED = 0,
}
