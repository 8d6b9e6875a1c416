// Panels of the hero window.
public class eHeroSubPanel
{
    /// <summary>
    /// A const int rather than an enum member, so it compares with plain ints.
    /// </summary>
    public const int skill_tree = 1;
}
