// Chat channels (CHAT_CATEGORY numbers).
public enum CHANNEL_TYPE
{
    WORLD = CHAT_CATEGORY.WORLD,
}
