// Theme event kinds (ThemeEventModel.GetThemeEventStatus)
public static class ThemeEventType
{
    /// <summary>
    /// Plain int constants 0 to 2 rather than an enum, one for each event kind.
    /// </summary>
    public const int THEMEEVENT = 0;
    public const int ALLIANCETHEMEEVENT = 1;
    public const int KVKEVENT = 2;
}
