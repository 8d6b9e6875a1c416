// "status" of the chat window: its channel (CHAT_CATEGORY numbers).
public enum ChatWindStatus
{
    /// <summary>
    /// WORLD carries CHAT_CATEGORY.WORLD's number, so a status casts straight to a channel.
    /// </summary>
    WORLD = CHAT_CATEGORY.WORLD,
}
