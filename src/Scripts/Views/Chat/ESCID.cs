// Esc label ids (DocmData.GetEscLabel) of the chat window.
public class ESCID
{
    /// <summary>
    /// Plain int constants, not an enum, so they pass to GetEscLabel without a cast.
    /// </summary>
    public const int CHAT_TRANSLATE = 201;
    public const int COMMON_TO = 202;
    public const int COMMON_D_FROM = 203;
    public const int CHAT_UNREAD_MESSAGES = 204;
}
