// "status" of the forge bag window: opened from the console.
public enum EquipForgePack
{
    /// <summary>
    /// HeroSelectEquipCtl passes this value, 1, as "status" when it opens ForgePack.
    /// </summary>
    FROM_CONSOLE = 1,
}
