// Tabs of the hero window's skill tree.
public class eSkillTreeTab
{
    /// <summary>
    /// Consecutive from 0, so they work as zero-based indexes of the two tabs.
    /// </summary>
    public const int DRAGON_SKILL = 0;
    public const int MONSTER_SKILL = 1;
}
