// Theme event kinds of the main window, as ThemeEventType
public enum THMEM_EVENT_TYPE
{
    /// <summary>
    /// Values equal ThemeEventType's, so a cast converts either way without a lookup.
    /// </summary>
    THEME_EVENT = ThemeEventType.THEMEEVENT,
    THEME_AL_EVENT = ThemeEventType.ALLIANCETHEMEEVENT,
    KVK_EVENT = ThemeEventType.KVKEVENT,
}
