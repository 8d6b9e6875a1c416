// Tabs of the dragon skill window.
public class FunctionConst
{
    /// <summary>
    /// Tab ids of the dragon skill window; the two values must stay distinct.
    /// </summary>
    public const int FUC_DRAGON_SKILL = 2;
    public const int FUC_MONSTER_SKILL = 1;
}
